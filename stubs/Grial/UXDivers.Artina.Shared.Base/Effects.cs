// Stand-in for the Grial UI kit's effects library; the app only names the type to load its assembly.
namespace UXDivers.Effects
{
    public static class Effects
    {
    }
}
