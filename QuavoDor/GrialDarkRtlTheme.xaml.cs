/*
 * Code-behind for XAML compiled at build time; constructing it only loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Artina.Shared;


namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GrialDarkRtlTheme
    {
        public GrialDarkRtlTheme()
        {
            // Builds the objects declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
