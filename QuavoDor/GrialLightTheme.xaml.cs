/*
 * Backs a resource dictionary whose entries come from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
	public partial class GrialLightTheme : ResourceDictionary
	{
		public GrialLightTheme()
		{
			// Loads the XAML-defined resources into this dictionary.
			InitializeComponent();
		}
	}
}
