/*
 * Creates a Xamarin.Forms resource dictionary whose entries come from generated component
 * initialization.
 */
using Xamarin.Forms;

namespace QuavoDor
{
    public partial class GrialDarkTheme : ResourceDictionary
    {
        public GrialDarkTheme()
        {
            // Runs first so entries exist before the dictionary is used.
            InitializeComponent ();
        }
    }
}
