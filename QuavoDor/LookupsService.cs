/*
 * Fetches the reference lists that the app's forms choose from: ID number types, PCCs and their
 * business units, sampling center organizations, appointment types and categories, job titles,
 * experience levels, training programs, and a combined list. Each method has the same shape. It
 * builds the URL from a BaseService template and awaits GetClientResponse. On a success status it
 * deserializes the body into the method's own result type. On any other status it fills
 * ErrorMessage from ReadErrorBody, falling back to the reason phrase. Nothing here catches
 * exceptions, so a transport failure, or a success body that does not fit the result type, throws
 * to the caller instead of returning a failed ApiResponse.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace QuavoDor
{
    /// <summary>
    /// Each lookup sends a GET with the session header through GetClientResponse and fills the URL
    /// template with its arguments, with the language always last. A 401 also resets the app to
    /// sign-in, but the method still returns a failed ApiResponse.
    /// </summary>
    public class LookupsService : BaseService
    {
        /// <summary>
        /// Holds no state of its own. The base URL, session ID and language are read again on every
        /// call, so one instance can serve many requests and picks up a changed Settings.BaseUrl or
        /// culture without being recreated.
        /// </summary>
        public LookupsService()
        {
        }

        /// <summary>
        /// Data is the server's JSON array deserialized as LookupResponse items, kept in the order
        /// the server sent them.
        /// </summary>
        public async Task<ApiResponse<List<LookupResponse>>> GetIDNumberTypes()
        {
            var apiResponse = new ApiResponse<List<LookupResponse>>();
            // The template has a single placeholder, {0}, for the language; for Arabic, for
            // example, it becomes the integer value of Language.Arabic.
            var url = String.Format(GetLookupIDNumberTypesServiceUrl(), (int)CurrentLanguage());

            // The using disposes the response only after whichever branch ran has read the body,
            // so any read of the content must stay inside this block.
            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    // A body of "[]" gives an empty list and a body of "null" gives null, and both
                    // are still reported as success, so callers need to check Data as well as
                    // IsSuccess.
                    var result = JsonConvert.DeserializeObject<List<LookupResponse>>(str);

                    // IsSuccess is set only after deserialization returns; if the JSON does not
                    // match, the exception leaves the method before any result is returned.
                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
                }
                else
                {
                    // This branch also runs for a 401, after GetClientResponse has already
                    // replaced the main page, so the caller gets this message once the app has
                    // switched to the phone-number page.
                    apiResponse.IsSuccess = false;
                    var str = await response.Content.ReadAsStringAsync();
                    // For example, a body of "\"Not allowed\"" (a quoted JSON string) gives Not
                    // allowed, while an HTML error page or an empty body gives the reason phrase,
                    // such as "Not Found".
                    var error = ReadErrorBody<string>(str) ?? response.ReasonPhrase;
                    apiResponse.ErrorMessage = error;
                }
                // The same ApiResponse is returned from both branches; on failure Data is never
                // assigned.
                return apiResponse;
            }
        }

        /// <summary>
        /// Same flow as GetIDNumberTypes; only the template differs, and the language is its only
        /// argument.
        /// </summary>
        public async Task<ApiResponse<List<LookupResponse>>> GetPCCs()
        {
            var apiResponse = new ApiResponse<List<LookupResponse>>();
            var url = String.Format(GetLookupPCCsServiceUrl(), (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<LookupResponse>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        /// <summary>
        /// For example, PCCID 5 gives lookup/GetBusinessUnitsForPCC?PCCID=5&amp;lang= followed by
        /// the language number. Any int is sent as is, including zero or a negative value, because
        /// nothing checks it before the request.
        /// </summary>
        public async Task<ApiResponse<List<LookupResponse>>> GetBusinessUnitsForPCC(int PCCID)
        {
            var apiResponse = new ApiResponse<List<LookupResponse>>();
            // The argument order must follow the template: PCCID goes to {0} and the language to
            // {1}.
            var url = String.Format(GetBusinessUnitsForPCCServiceUrl(), PCCID, (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<LookupResponse>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        /// <summary>
        /// SamplingCenterID may be null; String.Format renders null as an empty string, so the
        /// query then carries "SamplingCenterID=&amp;".
        /// </summary>
        public async Task<ApiResponse<List<LookupResponse>>> GetSamplingCenterOrganizations(int? SamplingCenterID, int SamplingCenterTypeID)
        {
            var apiResponse = new ApiResponse<List<LookupResponse>>();
            // The order is SamplingCenterID {0}, SamplingCenterTypeID {1}, language {2}, matching
            // the template.
            var url = String.Format(GetSamplingCenterOrganizationsServiceUrl(), SamplingCenterID, SamplingCenterTypeID, (int)CurrentLanguage());

            // With 4 and 2, the query reads SamplingCenterID=4&SamplingCenterTypeID=2&lang=
            // followed by the language number.
            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<LookupResponse>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        /// <summary>
        /// Unlike most lookups here, the body is deserialized into AppointmentType items rather
        /// than LookupResponse, so the JSON must match that class's shape.
        /// </summary>
        public async Task<ApiResponse<List<AppointmentType>>> GetAppointmentTypes()
        {
            var apiResponse = new ApiResponse<List<AppointmentType>>();
            var url = String.Format(GetLookupAppointmentTypesServiceUrl(), (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<AppointmentType>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        /// <summary>
        /// Returns categories as LookupResponse items; GetAppointmnetCategoriesBusinessUnits reads
        /// AppointmentCategoryBusinessUnitModel items from its own endpoint.
        /// </summary>
        public async Task<ApiResponse<List<LookupResponse>>> GetAppointmnetCategories()
        {
            var apiResponse = new ApiResponse<List<LookupResponse>>();
            var url = String.Format(GetLookupAppointmnetCategoriesServiceUrl(), (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<LookupResponse>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        public async Task<ApiResponse<List<LookupResponse>>> GetJobTitles()
        {
            var apiResponse = new ApiResponse<List<LookupResponse>>();
            var url = String.Format(GetLookupJobTitlesServiceUrl(), (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<LookupResponse>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        /// <summary>
        /// As in every method here, a non-success status never throws; it only sets IsSuccess to
        /// false and fills ErrorMessage.
        /// </summary>
        public async Task<ApiResponse<List<LookupResponse>>> GetExperienceLevels()
        {
            var apiResponse = new ApiResponse<List<LookupResponse>>();
            var url = String.Format(GetLookupExperienceLevelsServiceUrl(), (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<LookupResponse>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        /// <summary>
        /// The template's query keys are JobTitle, ExperienceLevel and PCCID, which differ from the
        /// parameter names; positions {0} to {3} follow the parameter order, with the language
        /// last.
        /// </summary>
        public async Task<ApiResponse<List<TrainingProgramDetail>>> GetTrainingPrograms(int JobTitleID, int ExperienceLevelID, int PCCID)
        {
            var apiResponse = new ApiResponse<List<TrainingProgramDetail>>();
            // For example, JobTitleID 3, ExperienceLevelID 2 and PCCID 7 give
            // lookup/GetTrainingPrograms?JobTitle=3&ExperienceLevel=2&PCCID=7&lang= followed by
            // the language number.
            var url = String.Format(GetLookupTrainingProgramsServiceUrl(), JobTitleID, ExperienceLevelID, PCCID, (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    // Each item is a TrainingProgramDetail, the same type that
                    // TrainingRegistrationService.CreateTrainingRegistration uses for its
                    // ApiResponse.
                    var result = JsonConvert.DeserializeObject<List<TrainingProgramDetail>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        /// <summary>
        /// The body is read as a single LookupsList object rather than a list of items.
        /// </summary>
        public async Task<ApiResponse<LookupsList>> GetLookupsList()
        {
            var apiResponse = new ApiResponse<LookupsList>();
            var url = String.Format(GetLookupsListServiceUrl(), (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<LookupsList>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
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

        /// <summary>
        /// Items come from their own endpoint as AppointmentCategoryBusinessUnitModel; they are not
        /// combined on the client from GetAppointmnetCategories and GetBusinessUnitsForPCC.
        /// </summary>
        public async Task<ApiResponse<List<AppointmentCategoryBusinessUnitModel>>> GetAppointmnetCategoriesBusinessUnits()
        {
            var apiResponse = new ApiResponse<List<AppointmentCategoryBusinessUnitModel>>();
            var url = String.Format(GetAppointmnetCategoriesBusinessUnitsServiceUrl(), (int)CurrentLanguage());

            using (var response = await GetClientResponse(url))
            {
                if (response.IsSuccessStatusCode)
                {
                    var str = await response.Content.ReadAsStringAsync();
                    var result = JsonConvert.DeserializeObject<List<AppointmentCategoryBusinessUnitModel>>(str);

                    apiResponse.IsSuccess = true;
                    apiResponse.Data = result;
                }
                else
                {
                    apiResponse.IsSuccess = false;
                    var str = await response.Content.ReadAsStringAsync();
                    var error = ReadErrorBody<string>(str) ?? response.ReasonPhrase;
                    apiResponse.ErrorMessage = error;
                }
                // The return runs inside the using, so the response is disposed after this value
                // is taken and before the awaiting caller resumes.
                return apiResponse;
            }
        }
    }
}
