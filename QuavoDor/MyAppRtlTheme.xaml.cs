/*
 * Code-behind for a XAML resource dictionary whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Artina.Shared;

namespace QuavoDor
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyAppRtlTheme : ResourceDictionary
	{
		public MyAppRtlTheme()
		{
			// Loads the resources declared in the XAML markup.
			InitializeComponent();
		}
	}
}
