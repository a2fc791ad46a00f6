/*
 * Resource dictionary that loads its entries through InitializeComponent when constructed.
 */
using Xamarin.Forms;

namespace QuavoDor
{
	public partial class GrialEnterpriseTheme : ResourceDictionary
	{
		public GrialEnterpriseTheme ()
		{
			InitializeComponent ();
		}
	}
}
