/*
 * Sends the two login requests, a mobile number and then an SMS code, to the authentication
 * endpoints, and wraps each reply in an ApiResponse. Both methods build a JSON body from a
 * dictionary that carries the current language as an integer and post it with a fresh client from
 * GetClient. On a non-success status they read the body through ReadErrorBody and fall back to the
 * reason phrase. Neither sends a SessionID nor calls HandleUnauthorizedResponse, so a 401 here
 * comes back as an ordinary failed response and leaves the current page in place.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using QuavoDor.Helpers;
using QuavoDor.Resx;
using Xamarin.Forms;
using Plugin.Connectivity;

namespace QuavoDor
{
    public class AuthenticationService : BaseService
    {
        /// <summary>
        /// Sends no SessionID header, since no session exists yet. On success the body is
        /// deserialized as Authenticator; on failure the body is read as a JSON string and becomes
        /// ErrorMessage, or the status's reason phrase when it is not one.
        /// </summary>
        public async Task<ApiResponse<Authenticator>> Authenticate(string mobileNumber)
        {
            var apiResponse = new ApiResponse<Authenticator>();

            // The dictionary keys become the JSON property names exactly as written, and the
            // language goes out as the enum's integer value, not its name.
            Dictionary<string, Object> data = new Dictionary<string, Object>
            {
                { "MobileNumber", mobileNumber },
                { "language", (int)CurrentLanguage() }
            };

            // The client is disposed when the method returns. A network failure from PostAsync is
            // not caught, so it reaches the caller as an exception rather than as a failed
            // ApiResponse.
            using (var client = GetClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                var authenticateUrl = GetAuthenticationServiceUrl();
                var responseMessage = await client.PostAsync(authenticateUrl, content);
                if (responseMessage.IsSuccessStatusCode)
                {
                    apiResponse.IsSuccess = true;
                    var json = await responseMessage.Content.ReadAsStringAsync();
                    // The success body is deserialized without a guard, so a body that is not
                    // valid JSON for Authenticator throws out of the method instead of setting
                    // ErrorMessage.
                    var authenticatedResponse = JsonConvert.DeserializeObject<Authenticator>(json);
                    apiResponse.Data = authenticatedResponse;
                }
                else
                {
                    apiResponse.IsSuccess = false;
                    var error = await responseMessage.Content.ReadAsStringAsync();
                    // Error bodies are expected to be a JSON string literal; a body of any other
                    // shape gives the status's reason phrase instead.
                    var errorResponse = ReadErrorBody<string>(error) ?? responseMessage.ReasonPhrase;
                    apiResponse.ErrorMessage = errorResponse;
                }
                return apiResponse;
            }
        }

        /// <summary>
        /// Posts the transaction id and the code the user typed. It uses the same flow and failure
        /// handling as Authenticate, with Validator as the success type.
        /// </summary>
        public async Task<ApiResponse<Validator>> ValidateOTP(int smsTransactionId, string otpCode)
        {
            var apiResponse = new ApiResponse<Validator>();

            Dictionary<string, Object> data = new Dictionary<string, Object>
            {
                { "smsTransactionID", smsTransactionId },
                { "otpCode", otpCode },
                { "language", (int)CurrentLanguage() }
            };

            using (var client = GetClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                var otpValidationUrl = GetOTPValidationServiceUrl();
                var responseMessage = await client.PostAsync(otpValidationUrl, content);
                if (responseMessage.IsSuccessStatusCode)
                {
                    apiResponse.IsSuccess = true;
                    var json = await responseMessage.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<Validator>(json);
                    apiResponse.Data = result;
                }
                else
                {
                    apiResponse.IsSuccess = false;
                    var error = await responseMessage.Content.ReadAsStringAsync();
                    var errorResponse = ReadErrorBody<string>(error) ?? responseMessage.ReasonPhrase;
                    apiResponse.ErrorMessage = errorResponse;
                }
                return apiResponse;
            }
        }
    }
}
