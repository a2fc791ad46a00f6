/*
 * Posts a training registration, sending the session, and reports success or an error message. A
 * 401 first sends the user back to the mobile number page.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using QuavoDor.Helpers;

namespace QuavoDor
{
    public class TrainingRegistrationService : BaseService
    {
        public TrainingRegistrationService()
        {
        }

        public async Task<ApiResponse<TrainingProgramDetail>> CreateTrainingRegistration(TrainingRegistration trainingRegistration)
        {
            var apiResponse = new ApiResponse<TrainingProgramDetail>();
            // The URL's single placeholder takes the language's integer value.
            var url = String.Format(GetTrainingRegistrationServiceUrl(), (int)CurrentLanguage());

            using (var client = GetClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(trainingRegistration), Encoding.UTF8, "application/json");
                // SessionID is added to the content headers, unlike GetClientResponse, which puts
                // it on the request headers.
                content.Headers.Add("SessionID", Settings.SessionId);

                var response = await client.PostAsync(url, content);
                // After a 401 resets the page, the method still continues and returns a failed
                // response.
                HandleUnauthorizedResponse(response);

                // On success the body is not read, so Data stays unset and callers get only
                // IsSuccess.
                if (response.IsSuccessStatusCode)
                {
                    apiResponse.IsSuccess = true;
                }
                else
                {
                    apiResponse.IsSuccess = false;
                    var str = await response.Content.ReadAsStringAsync();
                    var error = ReadErrorBody<string>(str) ?? response.ReasonPhrase;
                    apiResponse.ErrorMessage = error;
                }
                return apiResponse;
            }
        }
    }
}
