/*
 * Lists the visual themes; the members take the implicit values 0 through 3.
 */
namespace QuavoDor
{
    public enum Theme
    {
        Light,
        Dark,
        Enterprise,
        Custom
    }
}
