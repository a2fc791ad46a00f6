/*
 * Exposes a single IsLoading flag for the Request Status page, stored in one field and set through
 * the base class SetProperty helper.
 */
namespace QuavoDor
{
	/// <summary>
	/// ViewModel for the Request Status page.
	/// </summary>
	public class RequestStatusViewModel : ObservableObject
	{
		#region Members

		private bool _isLoading;
		#endregion
	  
		#region Constructors

		public RequestStatusViewModel() : base(false)
		{ }
		#endregion
	  
		#region Properties

		public bool IsLoading
		{
			get { return _isLoading; }
			set { SetProperty(ref _isLoading, value); }
		}
		#endregion
	}
}
