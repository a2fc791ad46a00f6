// Stand-in for the Grial UI kit's UISettings: the kit's access point to the culture service.
namespace UXDivers.Artina.Shared
{
    public static class UISettings
    {
        public static ICultureService CultureService => Shared.CultureService.Instance;
    }
}
