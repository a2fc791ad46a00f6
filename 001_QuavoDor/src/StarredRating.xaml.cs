using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class StarredRating : ContentView
	{
		public StarredRating ()
		{
			// Builds the five star grids from the XAML; it must run before anything touches them.
			InitializeComponent ();

			foreach(Behavior b in this.Behaviors)
			{
				if (b is StarBehavior)
				{
					(b as StarBehavior).GroupName = StarsGroupName;
				}
			}
		}

		/// <summary>
		/// Read only in the constructor, so setting it later changes no behavior.
		/// </summary>
		public string StarsGroupName
		{
			get;
			set;
		}
	}
}
