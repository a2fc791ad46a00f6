using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace QuavoDor
{
    public class RequestInquiryService : BaseService
    {
        public RequestInquiryService() : base() { }

         /// <summary>
         /// One string is returned either as the status or as the error text.
         /// </summary>
         public async Task<ApiResponse<string>> GetRequestStatus(string requestNumber)
        {
            var url = string.Format(GetRequestInquiryServiceUrl(), requestNumber, (int)CurrentLanguage());
            var apiresponse = new ApiResponse<string>();
            using (var response = await GetClientResponse(url))
            {
                // The body is parsed before the status is checked, so both outcomes expect a JSON
                // string body. A non-string body gives null, and a failure then reports the
                // status's reason phrase.
                var result = ReadErrorBody<string>(await response.Content.ReadAsStringAsync());
                if (response.IsSuccessStatusCode)
                {
                    apiresponse.IsSuccess = true;
                    apiresponse.Data = result;
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    apiresponse.ErrorMessage = result ?? response.ReasonPhrase;
                }
                return apiresponse;
            }
        }
    }
}
