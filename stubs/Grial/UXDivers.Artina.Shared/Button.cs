// Stand-in for the Grial UI kit's Button: a Xamarin.Forms button.
namespace UXDivers.Artina.Shared
{
    public class Button : Xamarin.Forms.Button
    {
    }
}
