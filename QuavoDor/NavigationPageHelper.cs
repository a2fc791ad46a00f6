using Xamarin.Forms;

namespace QuavoDor
{
    public static class NavigationPageHelper
    {
		/// <summary>
		/// Create the specified page.
		/// </summary>
		/// <param name="page">Page.</param>
		public static NavigationPage Create(Page page)
		{
			var nav = new NavigationPage(page);
			nav.BarTextColor = Color.White;
			return nav;
		}
    }
}
