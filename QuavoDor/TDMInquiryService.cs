using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuavoDor
{
    /// <summary>
    /// Checks a document inquiry and, when it succeeds, opens the report on the device.
    /// </summary>
    public class TDMInquiryService : BaseService
    {
        public TDMInquiryService() : base() { }

        public async Task<ApiResponse<string>> GetTDMResult(string requestNumber, int idNumberTypeID, string idNumber)
        {
            // The ID number and request number are placed into the URL unencoded.
            var url = string.Format(GetTDMInquiryServiceUrl(), requestNumber, idNumberTypeID, idNumber, (int)CurrentLanguage());
            var apiresponse = new ApiResponse<string>();
            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    apiresponse.IsSuccess = true;
                    // The same URL is opened with the platform handler, so the inquiry request is
                    // sent a second time. On success Data stays unset.
                    DownloadTDMReport(url);
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    // Unlike the other services, errors here are parsed as an ErrorMessage object,
                    // and its Message field is used; an empty body or one of another shape gives
                    // the status's reason phrase.
                    var errorMsg = ReadErrorBody<ErrorMessage>(errorMsgJson);
                    apiresponse.ErrorMessage = errorMsg?.Message ?? response.ReasonPhrase;
                }
                return apiresponse;
            }
        }

        void DownloadTDMReport(string url)
        {
            // Hands the URL to the OS, which decides which app opens it.
            Device.OpenUri(new Uri(url));
        }
    }
}
