/*
 * A resource dictionary whose entries are declared in its paired XAML.
 */
using UXDivers.Artina.Shared;
using Xamarin.Forms;

namespace QuavoDor
{
    public partial class MyAppTheme : ResourceDictionary
    {
        public MyAppTheme()
        {
            // Loads those XAML-declared resources into this dictionary.
            InitializeComponent();
        }
    }
}
