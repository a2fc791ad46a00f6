/*
 * Holds the HTTP plumbing shared by the service classes: it picks the API root, builds clients,
 * sends GET requests that carry the session, reacts to a 401 by sending the user back to
 * MobileNumberPage, parses error bodies and maps the UI culture to a Language. The URL getters
 * append a path to GetBaseService. Most contain numbered placeholders that callers fill with
 * String.Format, and where a lang placeholder appears it is always the last one. The root is read
 * on each call, so a change to Settings.BaseUrl applies to the next URL built.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Plugin.Connectivity;
using ModernHttpClient;
using Newtonsoft.Json;
using QuavoDor.Resx;
using QuavoDor.Helpers;

namespace QuavoDor
{
    public class BaseService
    {
        /// <summary>
        /// This is the fallback root, used when Settings.BaseUrl is null or empty. It ends in a
        /// slash because every path below is appended directly.
        /// </summary>
        public const string BaseUrl = "https://backend.example/QuavoDorBackendv2/api/";

        /// <summary>
        /// A stored root must also end in "/". For example, a root of ".../api" would give
        /// ".../apiAuthentication/Authenticate".
        /// </summary>
        public string GetBaseService()
        {
            if (!String.IsNullOrEmpty(Settings.BaseUrl))
                return Settings.BaseUrl;
            else  
                return BaseUrl;
        }

        /// <summary>
        /// NativeMessageHandler sends requests through the platform's own HTTP stack. The caller
        /// owns the returned client and must dispose it, as every caller here does with using.
        /// </summary>
        public HttpClient GetClient()
        {
            var client = new HttpClient(new NativeMessageHandler());

            client.DefaultRequestHeaders.Add("Accept", "application/json");

            return client;
        }

        /// <summary>
        /// SendAsync's default mode buffers the whole body before returning, so the caller can
        /// still read the response content after the client is disposed at the end of this method.
        /// </summary>
        public async Task<HttpResponseMessage> GetClientResponse(string url)
        {
            HttpRequestMessage request = new HttpRequestMessage();
            request.RequestUri = new Uri(url);
            request.Method = HttpMethod.Get;
            request.Headers.Add("SessionID", Settings.SessionId);

            using (var client = GetClient())
            {
                var response = await client.SendAsync(request);

                // The 401 check runs before the response is returned. The caller still receives
                // the response and goes on with its own handling.
                HandleUnauthorizedResponse(response);

                return response;
            }
        }

        /// <summary>
        /// On a 401 this replaces the whole navigation stack with a new NavigationPage rooted at
        /// MobileNumberPage, then shows the timeout alert. DisplayAlert is not awaited, so the
        /// method returns at once. Any other status does nothing.
        /// </summary>
        public void HandleUnauthorizedResponse(HttpResponseMessage responseMessage)
        {
            if (responseMessage.StatusCode == HttpStatusCode.Unauthorized)
            {
                Xamarin.Forms.Application.Current.MainPage = new Xamarin.Forms.NavigationPage(new MobileNumberPage());
                Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.StringError, AppResources.MessageTimeout, AppResources.ButtonClose);
            }
        }

        /// <summary>
        /// Reads an error body as T. A body of another shape, such as an HTML page, plain text or
        /// another JSON type, gives null, so the caller still returns a failed response.
        /// </summary>
        public T ReadErrorBody<T>(string errorMsgJson) where T : class
        {
            // Only JsonException is turned into null. Any other exception thrown here propagates
            // to the service method that called it.
            try
            {
                return JsonConvert.DeserializeObject<T>(errorMsgJson);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Only the exact culture name "ar-EG" maps to Arabic. For example, "ar-SA" or a bare "ar"
        /// gives English.
        /// </summary>
        public Language CurrentLanguage()
        {
            if (UXDivers.Artina.Shared.UISettings.CultureService.CurrentCulture.Name == "ar-EG")
                return Language.Arabic;
            else
                return Language.English;
        }

        public string GetTDMInquiryServiceUrl()
        {
            // Four placeholders: request number, ID type, ID number and language, in that order.
            return GetBaseService() + "TDMResultInquiry/GetResult?requestNumber={0}&idNumberType={1}&idNumber={2}&lang={3}";
        }

        public string GetRequestInquiryServiceUrl()
        {
            return GetBaseService() + "requeststatus/GetRequestStatus?requestNumber={0}&lang={1}";
        }

        public string GetNewAppointmentServiceUrl()
        {
            return GetBaseService() + "Appointment/insertnew?lang={0}";
        }

        public string GetNewAppointmentFeedbackServiceUrl()
        {
            return GetBaseService() + "Appointment/SendFeedback?lang={0}";
        }

        public string GetWeekendDaysServiceUrl()
        {
            return GetBaseService() + "Appointment/GetWeekends?lang={0}";
        }

        public string GetAvailableAppointmentTimeSlotsServiceUrl()
        {
            // The caller formats the date into {0} itself, so the text the server receives depends
            // on how the caller formats it.
            return GetBaseService() + "Appointment/GetAvailableTimeSlots?AppointmentDateTime={0}&BusinessUnitID={1}&AppointmentTypeID={2}&lang={3}";
        }

        public string GetVacationsAppointmentServiceUrl()
        {
            return GetBaseService() + "Appointment/GetVacations?BUID={0}&lang={1}";
        }

        public string GetMyAppointmentsServiceUrl()
        {
            return GetBaseService() + "Appointment/GetMyAppointments?RequestMobileNumber={0}&lang={1}";
        }

        public string GetCancelAppointmentServiceUrl()
        {
            return GetBaseService() + "Appointment/CancelAppointment?AppointmentID={0}&lang={1}";
        }

        public string GetAppointmentFeedbackStatisticsServiceUrl()
        {
            return GetBaseService() + "Appointment/GetFeedbackStatistic?AppointmentID={0}&lang={1}";
        }

        public string GetLookupIDNumberTypesServiceUrl()
        {
            return GetBaseService() + "lookup/GetIDNumberTypes?lang={0}";
        }

        public string GetLookupPCCsServiceUrl()
        {
            return GetBaseService() + "lookup/GetPCCs?lang={0}";
        }

        public string GetBusinessUnitsForPCCServiceUrl()
        {
            return GetBaseService() + "lookup/GetBusinessUnitsForPCC?PCCID={0}&lang={1}";
        }

        public string GetLookupAppointmentTypesServiceUrl()
        {
            return GetBaseService() + "lookup/GetAppointmentTypes?lang={0}";
        }

        public string GetLookupAppointmnetCategoriesServiceUrl()
        {
            return GetBaseService() + "lookup/GetAppointmnetCategories?lang={0}";
        }

        public string GetLookupJobTitlesServiceUrl()
        {
            return GetBaseService() + "lookup/GetJobTitles?lang={0}";
        }

        public string GetLookupExperienceLevelsServiceUrl()
        {
            return GetBaseService() + "lookup/GetExperienceLevels?lang={0}";
        }

        public string GetLookupTrainingProgramsServiceUrl()
        {
            return GetBaseService() + "lookup/GetTrainingPrograms?JobTitle={0}&ExperienceLevel={1}&PCCID={2}&lang={3}";
        }

        public string GetTrainingRegistrationServiceUrl()
        {
            return GetBaseService() + "TrainingProgram/Register?lang={0}";
        }

        public string GetLookupsListServiceUrl()
        {
            return GetBaseService() + "lookup/GetLookupsList?lang={0}";
        }

        public string GetAppointmnetCategoriesBusinessUnitsServiceUrl()
        {
            return GetBaseService() + "lookup/GetAppointmnetCategoriesBusinessUnits?lang={0}";
        }

        public string GetSamplingCenterOrganizationsServiceUrl()
        {
            return GetBaseService() + "lookup/GetSamplingCenterOrganizations?SamplingCenterID={0}&SamplingCenterTypeID={1}&lang={2}";
        }

        public string GetAuthenticationServiceUrl()
        {
            // This URL has no lang query. AuthenticationService sends the language in the POST
            // body instead.
            return GetBaseService() + "Authentication/Authenticate";
        }

        public string GetOTPValidationServiceUrl()
        {
            return GetBaseService() + "Authentication/ValidateOTP";
        }
    }
}
