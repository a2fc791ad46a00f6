/*
 * Sizes a dashboard tile's title font by device idiom and makes its icon a square one fifth of the
 * screen wide, so a 400-unit-wide screen gives an 80 by 80 icon.
 */
using System.Net.Http;

using Xamarin.Forms;


using System.Net.Http.Headers;
using UXDivers.Artina.Shared;

namespace QuavoDor
{
	public partial class DashboardItemTemplate : DashboardItemTemplateBase
	{
		public DashboardItemTemplate()
		{
			// Must run first, because it loads the XAML that creates homeButtonTitle and homeIcon.
			InitializeComponent();
           
            // set font size based on device

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // On idioms other than phone or tablet, the title keeps whatever font size the
                // XAML gave it.
                homeButtonTitle.FontSize = Device.GetNamedSize(NamedSize.Small,typeof(Label));
            }
            else if (Device.Idiom == TargetIdiom.Tablet)
            {
                homeButtonTitle.FontSize = Device.GetNamedSize(NamedSize.Medium,typeof(Label));
            }

            // set width equal to height

            homeIcon.HeightRequest = homeIcon.WidthRequest = App.ScreenWidth/5;
		}
	}
}
