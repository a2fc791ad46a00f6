/*
 * Talks to an appointment web API over HTTP: each public method fills a URL template from
 * BaseService with its arguments and the current language as an int, obtains one response and maps
 * it into a new ApiResponse. The create and cancel calls open their own client from GetClient,
 * attach the stored session id as a SessionID header and pass the response to
 * HandleUnauthorizedResponse before reading it; the lookups get their response from
 * GetClientResponse. Successful bodies are deserialized with Json.NET into the method's result
 * type, while the two bool calls ignore the body and set Data to match IsSuccess. Nothing is kept
 * between calls, and exceptions from the network or from malformed JSON are not caught here.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Net.Http;

namespace QuavoDor
{
    /// <summary>
    /// Wraps each appointment endpoint in an ApiResponse. On failure the body is read as a JSON
    /// string and stored as ErrorMessage, or the status's reason phrase when it is not one.
    /// </summary>
    public class AppointmentService : BaseService
    {
        public AppointmentService() : base() { }

        /// <summary>
        /// Posts the new appointment as JSON and returns the list of AppointmentDetail the server
        /// sends back; a body of JSON null leaves Data null even though IsSuccess is true.
        /// </summary>
        public async Task<ApiResponse<List<AppointmentDetail>>> CreateAppointment(NewAppointment appointment)
        {
            // Only the language fills this template, as placeholder {0}.
            var url = string.Format(GetNewAppointmentServiceUrl(), (int)CurrentLanguage());
            // The client is disposed when the block ends, so each call opens its own and none is
            // shared between calls.
            using (var client = GetClient())
            {
                var json = JsonConvert.SerializeObject(appointment);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                // The session id goes on the content headers, which travel with the POST body;
                // CancelAppointment has no body and puts it on the request headers instead.
                content.Headers.Add("SessionID", Helpers.Settings.SessionId);
                var response = await client.PostAsync(url, content);
                // Called before the status is examined, so it is given every response from this
                // call, failed ones included.
                HandleUnauthorizedResponse(response);
                var apiresponse = new ApiResponse<List<AppointmentDetail>>();
                if (response.IsSuccessStatusCode)
                {
                    var resultstringJson = await response.Content.ReadAsStringAsync();
                    // Json.NET throws on a body that is not a JSON array of this shape; the
                    // exception is not caught and reaches the caller's await.
                    var result = JsonConvert.DeserializeObject<List<AppointmentDetail>>(resultstringJson);
                    apiresponse.IsSuccess = true;
                    apiresponse.Data = result;
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    // Error bodies are a JSON-encoded string. Any other shape, such as an object,
                    // gives the status's reason phrase as ErrorMessage.
                    var errorMsg = ReadErrorBody<string>(errorMsgJson) ?? response.ReasonPhrase;
                    apiresponse.ErrorMessage = errorMsg;
                }
                // Both branches reach here with IsSuccess set explicitly, so callers can rely on
                // it before looking at Data or ErrorMessage.
                return apiresponse;
            }
        }

        /// <summary>
        /// Posts feedback and reports only whether the server accepted it; the success body is
        /// never read.
        /// </summary>
        public async Task<ApiResponse<bool>> CreateAppointmentFeedback(AppointmentFeedback appointmentFeedback)
        {
            var url = string.Format(GetNewAppointmentFeedbackServiceUrl(), (int)CurrentLanguage());
            // Created before the client, unlike in CreateAppointment; the outcome is the same
            // because it is returned from inside the using block.
            var apiresponse = new ApiResponse<bool>();
            using (var client = GetClient())
            {
                var json = JsonConvert.SerializeObject(appointmentFeedback);
                var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                content.Headers.Add("SessionID", Helpers.Settings.SessionId);
                var response = await client.PostAsync(url, content);
                HandleUnauthorizedResponse(response);
                if (response.IsSuccessStatusCode)
                {
                    apiresponse.IsSuccess = true;
                    // For bool endpoints Data simply mirrors IsSuccess.
                    apiresponse.Data = true;
                }
                else
                {
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    var errorMsg = ReadErrorBody<string>(errorMsgJson) ?? response.ReasonPhrase;
                    apiresponse.IsSuccess = false;
                    apiresponse.Data = false;
                    apiresponse.ErrorMessage = errorMsg;
                }
                return apiresponse;
            }
        }

        /// <summary>
        /// Looks up appointments by the requester's contact number, which fills placeholder {0} as
        /// given, with the language in {1}.
        /// </summary>
        public async Task<ApiResponse<List<AppointmentDetail>>> GetMyAppointments(string RequesterContactNumber)
        {
            var url = string.Format(GetMyAppointmentsServiceUrl(), RequesterContactNumber, (int)CurrentLanguage());
            var apiresponse = new ApiResponse<List<AppointmentDetail>>();
            // Disposing the response at the end of the block releases its content, so the body has
            // to be read inside it, as both branches do.
            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var resultstringJson = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<AppointmentDetail>>(resultstringJson);
                    apiresponse.IsSuccess = true;
                    apiresponse.Data = result;
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    var errorMsg = ReadErrorBody<string>(errorMsgJson) ?? response.ReasonPhrase;
                    apiresponse.ErrorMessage = errorMsg;
                }
                return apiresponse;
            }
        }

        /// <summary>
        /// Cancels by id with a PUT that has no body; a success status alone counts as cancelled.
        /// </summary>
        public async Task<ApiResponse<bool>> CancelAppointment(int appointmentID)
        {
            var url = string.Format(GetCancelAppointmentServiceUrl(), appointmentID, (int)CurrentLanguage());
            var apiresponse = new ApiResponse<bool>();
            using (var client = GetClient())
            {
                // A hand-built request is used so the SessionID header can be set on the request
                // itself, since there is no content to carry it.
                var request = new HttpRequestMessage(HttpMethod.Put, url);
                request.Headers.Add("SessionID", Helpers.Settings.SessionId);
                var response = await client.SendAsync(request);
                HandleUnauthorizedResponse(response);
                if (response.IsSuccessStatusCode)
                {
                    apiresponse.IsSuccess = true;
                    apiresponse.Data = true;
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    apiresponse.Data = false;
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    apiresponse.ErrorMessage = ReadErrorBody<string>(errorMsgJson) ?? response.ReasonPhrase;
                }
                return apiresponse;
            }

        }

        /// <summary>
        /// Fetches the weekend days; the language is the only value put into the URL.
        /// </summary>
        public async Task<ApiResponse<List<WeekendDay>>> GetWeekendDays()
        {
            var url = string.Format(GetWeekendDaysServiceUrl(), (int)CurrentLanguage());
            var apiresponse = new ApiResponse<List<WeekendDay>>();
            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var resultstringJson = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<WeekendDay>>(resultstringJson);
                    apiresponse.IsSuccess = true;
                    apiresponse.Data = result;
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    var errorMsg = ReadErrorBody<string>(errorMsgJson) ?? response.ReasonPhrase;
                    apiresponse.ErrorMessage = errorMsg;
                }
                return apiresponse;
            }
        }
        /// <summary>
        /// A null BUID is rendered by string.Format as empty text, so placeholder {0} comes out
        /// blank instead of throwing.
        /// </summary>
        public async Task<ApiResponse<List<string>>> GetVacations(int? BUID)
        {
            var url = string.Format(GetVacationsAppointmentServiceUrl(), BUID, (int)CurrentLanguage());
            var apiresponse = new ApiResponse<List<string>>();
            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var resultstringJson = await response.Content.ReadAsStringAsync();
                    // The vacations arrive as plain strings; no date parsing happens here, so the
                    // caller must interpret them.
                    var result = JsonConvert.DeserializeObject<List<string>>(resultstringJson);
                    apiresponse.IsSuccess = true;
                    apiresponse.Data = result;
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    var errorMsg = ReadErrorBody<string>(errorMsgJson) ?? response.ReasonPhrase;
                    apiresponse.ErrorMessage = errorMsg;
                }
                return apiresponse;
            }
        }

        /// <summary>
        /// Placeholders are filled in order: {0} the date, {1} BusinessUnitID, {2} categoryID and
        /// {3} the language.
        /// </summary>
        public async Task<ApiResponse<List<TimeSlot>>> GetAvailableAppointmentTimeSlots(DateTime date, int BusinessUnitID, int categoryID)
        {
            // The date is formatted with the invariant culture, date only, so the URL text is the
            // same on any device locale, such as 2024-03-07.
            var url = string.Format(GetAvailableAppointmentTimeSlotsServiceUrl(), date.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture), BusinessUnitID, categoryID, (int)CurrentLanguage());
            var apiresponse = new ApiResponse<List<TimeSlot>>();
            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var resultstringJson = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<TimeSlot>>(resultstringJson);
                    apiresponse.IsSuccess = true;
                    apiresponse.Data = result;
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    var errorMsg = ReadErrorBody<string>(errorMsgJson) ?? response.ReasonPhrase;
                    apiresponse.ErrorMessage = errorMsg;
                }
                return apiresponse;
            }
        }

        /// <summary>
        /// Unlike the other lookups, the success body is a single JSON object rather than an array,
        /// so an array body would make Json.NET throw.
        /// </summary>
        public async Task<ApiResponse<AppointmentFeedbackStatistics>> GetMyAppointmentFeedbackStatistics(int AppointmentID)
        {
            var url = string.Format(GetAppointmentFeedbackStatisticsServiceUrl(), AppointmentID, (int)CurrentLanguage());
            var apiresponse = new ApiResponse<AppointmentFeedbackStatistics>();
            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var resultstringJson = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<AppointmentFeedbackStatistics>(resultstringJson);
                    apiresponse.IsSuccess = true;
                    apiresponse.Data = result;
                }
                else
                {
                    apiresponse.IsSuccess = false;
                    var errorMsgJson = await response.Content.ReadAsStringAsync();
                    var errorMsg = ReadErrorBody<string>(errorMsgJson) ?? response.ReasonPhrase;
                    apiresponse.ErrorMessage = errorMsg;
                }
                return apiresponse;
            }
        }
    }
}
