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

			foreach (var star in new[] { starOne, starTwo, starThree, starFour, starFive })
			{
				star.GroupName = StarsGroupName;
			}
		}

		string starsGroupName = System.Guid.NewGuid().ToString();

		/// <summary>
		/// Each rating starts with a group of its own, so several ratings on a page stay apart. A
		/// name set in markup or code, after the constructor, moves the five stars to that group.
		/// </summary>
		public string StarsGroupName
		{
			get { return starsGroupName; }
			set
			{
				starsGroupName = value;
				foreach (var star in new[] { starOne, starTwo, starThree, starFour, starFive })
				{
					star.GroupName = value;
				}
			}
		}

		/// <summary>
		/// The chosen score: the number of starred stars, 0 when none is chosen.
		/// </summary>
		public int Score => new[] { starOne, starTwo, starThree, starFour, starFive }.Count(s => s.IsStarred);
	}
}
