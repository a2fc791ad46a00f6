using System.Linq;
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

			foreach(Behavior b in new Behavior[] { starOne, starTwo, starThree, starFour, starFive })
			{
				if (b is StarBehavior)
				{
					(b as StarBehavior).GroupName = StarsGroupName;
				}
			}
		}

		/// <summary>
		/// Read only in the constructor, so setting it later changes no behavior. Each rating
		/// starts with a group of its own, so several ratings on a page stay apart.
		/// </summary>
		public string StarsGroupName
		{
			get;
			set;
		} = System.Guid.NewGuid().ToString();

		/// <summary>
		/// The chosen score: the number of starred stars, 0 when none is chosen.
		/// </summary>
		public int Score => new[] { starOne, starTwo, starThree, starFour, starFive }.Count(s => s.IsStarred);
	}
}
