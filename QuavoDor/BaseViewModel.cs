using System;

namespace QuavoDor
{
    /// <summary>
    /// Loads the lookup lists into UISettings.LookupsList, the cache the other view models read
    /// before they ask the server.
    /// </summary>
    public class BaseViewModel : ObservableObject
    {
        public BaseViewModel() : base(false)
        { }

        /// <summary>
        /// Not awaited by its callers; a failure leaves the cache as it was.
        /// </summary>
        public async void CacheLookups()
        {
            try
            {
                var result = await new LookupsService().GetLookupsList();
                if (result.IsSuccess)
                {
                    UISettings.LookupsList = result.Data;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex);
            }
        }
    }
}
