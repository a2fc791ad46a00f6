namespace QuavoDor
{
	public partial class GrialEnterpriseTheme : global::Xamarin.Forms.ResourceDictionary
	{
		public GrialEnterpriseTheme ()
		{
			// Loads the XAML resources; without it, every theme key lookup fails.
			InitializeComponent ();
		}
	}
}
