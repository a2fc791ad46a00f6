/*
 * Resource dictionary whose entries come from its paired XAML, loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
	public partial class GrialLightRtlTheme : ResourceDictionary
	{
		public GrialLightRtlTheme()
		{
			// Without this call the dictionary has none of its XAML-defined resources.
			InitializeComponent();
		}
	}
}
