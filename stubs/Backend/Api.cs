// Stand-in for the QuavoDor backend server (replacement written from the app's client code):
// the 25 endpoints of shared/backend.md. Errors are JSON string bodies ("text"), except the TDM
// inquiry's ({"Message":"text"}); texts follow lang (1 English, 2 Arabic). Every endpoint but the two
// Authentication calls, the calendar page and the TDM report fetched without a header checks the
// SessionID header.
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace QuavoDor.Backend
{
    internal sealed record ErrorMessage(string Message);

    internal static class Api
    {
        public const string ApiPath = "/QuavoDorBackendv2/api/";
        public const string CalendarPath = "/ZALSALIN/";

        /// <summary>Property names as the C# classes (no naming policy); names read case-insensitively.</summary>
        public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
        {
            PropertyNamingPolicy = null,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };

        delegate IResult Handler(HttpContext ctx, Session session, int lang);
        delegate Task<IResult> AsyncHandler(HttpContext ctx, Session session, int lang);

        public static void Map(WebApplication app, Store store)
        {
            var api = app.MapGroup(ApiPath.TrimEnd('/'));
            var data = store.Data;

            // Session check, then the handler; 401 with a JSON string body.
            Func<HttpContext, IResult> Guard(Handler h) => ctx =>
            {
                int lang = Lang(ctx);
                var s = store.FindSession(ctx.Request.Headers["SessionID"].ToString());
                return s == null ? SessionEnded(lang) : h(ctx, s, lang);
            };
            Func<HttpContext, Task<IResult>> GuardAsync(AsyncHandler h) => ctx =>
            {
                int lang = Lang(ctx);
                var s = store.FindSession(ctx.Request.Headers["SessionID"].ToString());
                return s == null ? Task.FromResult(SessionEnded(lang)) : h(ctx, s, lang);
            };

            // ---------- 1, 2: sign-in ----------

            api.MapPost("Authentication/Authenticate", async (HttpContext ctx) =>
            {
                var body = await Body<AuthenticateBody>(ctx);
                int lang = body?.Language ?? Lang(ctx);
                if (body == null) return BadRequest(lang);
                var mobile = body.MobileNumber?.Trim() ?? "";
                if (!Regex.IsMatch(mobile, @"^9665\d{8}$"))
                    return Error(400, lang, "Please enter the mobile number as 9665XXXXXXXX.", "يرجى إدخال رقم الجوال بالصيغة 9665XXXXXXXX.");
                var t = store.SendCode(mobile);
                Console.WriteLine($"[SMS stand-in] to {mobile}: your QuavoDor code is {t.Code} (transaction {t.ID}, valid {data.Settings.CodeMinutes} min)");
                return Ok(new Authenticator(data.Settings.CodeMinutes, t.ID));
            });

            api.MapPost("Authentication/ValidateOTP", async (HttpContext ctx) =>
            {
                var body = await Body<ValidateOtpBody>(ctx);
                int lang = body?.Language ?? Lang(ctx);
                if (body == null) return BadRequest(lang);
                if (string.IsNullOrWhiteSpace(body.OtpCode))
                    return Error(400, lang, "Please enter the code.", "يرجى إدخال رمز التحقق.");
                var (session, en, ar) = store.CheckCode(body.SmsTransactionID, body.OtpCode);
                return session == null ? Error(400, lang, en, ar) : Ok(new Validator(session.ID, session.Expires));
            });

            // ---------- 3–13: look-ups ----------

            api.MapGet("lookup/GetLookupsList", Guard((ctx, s, lang) => Ok(new LookupsList(
                Store.Lookups(data.IDNumberTypes), Store.Lookups(data.PCCs), store.Types(lang), Store.Lookups(data.Categories),
                Store.Lookups(data.JobTitles), Store.Lookups(data.ExperienceLevels), store.SiteCategories()))));
            api.MapGet("lookup/GetIDNumberTypes", Guard((ctx, s, lang) => Ok(Store.Lookups(data.IDNumberTypes))));
            api.MapGet("lookup/GetPCCs", Guard((ctx, s, lang) => Ok(Store.Lookups(data.PCCs))));
            api.MapGet("lookup/GetAppointmentTypes", Guard((ctx, s, lang) => Ok(store.Types(lang))));
            api.MapGet("lookup/GetAppointmnetCategories", Guard((ctx, s, lang) => Ok(Store.Lookups(data.Categories))));
            api.MapGet("lookup/GetJobTitles", Guard((ctx, s, lang) => Ok(Store.Lookups(data.JobTitles))));
            api.MapGet("lookup/GetExperienceLevels", Guard((ctx, s, lang) => Ok(Store.Lookups(data.ExperienceLevels))));
            api.MapGet("lookup/GetAppointmnetCategoriesBusinessUnits", Guard((ctx, s, lang) => Ok(store.SiteCategories())));

            api.MapGet("lookup/GetBusinessUnitsForPCC", Guard((ctx, s, lang) =>
            {
                if (!Int(ctx, "PCCID", out int pcc)) return Error(400, lang, "Please choose a centre.", "يرجى اختيار المركز.");
                if (!data.PCCs.Any(p => p.ID == pcc)) return Error(404, lang, "There is no such centre.", "هذا المركز غير موجود.");
                return Ok(Store.Lookups(data.Sites.Where(x => x.PCCID == pcc)));
            }));

            api.MapGet("lookup/GetTrainingPrograms", Guard((ctx, s, lang) =>
            {
                if (!Int(ctx, "JobTitle", out int job) || !Int(ctx, "ExperienceLevel", out int level) || !Int(ctx, "PCCID", out int pcc))
                    return Error(400, lang, "Please choose the job title, the experience level and the centre.", "يرجى اختيار المسمى الوظيفي ومستوى الخبرة والمركز.");
                return Ok(data.TrainingPrograms.Where(p => p.OpenTo(job, level, pcc))
                    .Select(p => new TrainingProgramDetail(p.ID, lang == 2 ? p.Name_Ar : p.Name_En, p.OverallDuration, p.TotalPrice, p.IsPublish))
                    .ToList());
            }));

            api.MapGet("lookup/GetSamplingCenterOrganizations", Guard((ctx, s, lang) =>
            {
                if (!Int(ctx, "SamplingCenterID", out int site) || !Int(ctx, "SamplingCenterTypeID", out int type))
                    return Error(400, lang, "Please choose a site.", "يرجى اختيار موقع.");
                if (store.SiteById(site) == null) return NoSite(lang);
                return Ok(Store.Lookups(data.Companies.Where(c => c.SiteID == site && c.TypeID == type)));
            }));

            // ---------- 14–21: appointments ----------

            api.MapPost("Appointment/insertnew", GuardAsync(async (ctx, s, lang) =>
            {
                var form = await Body<NewAppointment>(ctx);
                return form == null ? BadRequest(lang) : Book(store, form, s, lang);
            }));

            api.MapGet("Appointment/GetMyAppointments", Guard((ctx, s, lang) =>
            {
                var mobile = Store.Mobile(ctx.Request.Query["RequestMobileNumber"].ToString());
                if (mobile == null) return Error(400, lang, "Please give the mobile number.", "يرجى إدخال رقم الجوال.");
                lock (store.Gate)
                    return Ok(store.Appointments
                        .Where(a => Store.Mobile(a.RequesterContactNumber) == mobile || Store.Mobile(a.MobileNumber) == mobile)
                        .OrderByDescending(a => a.AppointmentDateTime).Select(a => store.Detail(a, lang)).ToList());
            }));

            api.MapPut("Appointment/CancelAppointment", Guard((ctx, s, lang) =>
            {
                lock (store.Gate)
                {
                    var (a, error) = Callers(store, ctx, "AppointmentID", s, lang);
                    if (error != null) return error;
                    if (a.StatusID != Store.Booked)
                        return Error(409, lang, "Only a booked appointment can be cancelled.", "يمكن إلغاء الموعد المحجوز فقط.");
                    if (a.AppointmentDateTime <= DateTime.Now)
                        return Error(409, lang, "This appointment has already started or passed.", "لقد بدأ هذا الموعد أو انقضى.");
                    a.StatusID = Store.Cancelled;
                    return Ok(store.Detail(a, lang));
                }
            }));

            api.MapPost("Appointment/SendFeedback", GuardAsync(async (ctx, s, lang) =>
            {
                var f = await Body<AppointmentFeedback>(ctx);
                if (f == null) return BadRequest(lang);
                lock (store.Gate)
                {
                    var a = store.Appointments.FirstOrDefault(x => x.ID == f.AppointmentID);
                    if (a == null) return NoAppointment(lang);
                    if (!store.IsCallers(a, s)) return NotYours(lang);
                    if (a.StatusID != Store.Completed)
                        return Error(409, lang, "Only a completed appointment can be rated.", "يمكن تقييم الموعد المكتمل فقط.");
                    if (store.Feedback.ContainsKey(a.ID))
                        return Error(409, lang, "This appointment has already been rated.", "تم تقييم هذا الموعد من قبل.");
                    if (f.Scores().Any(x => x < 0 || x > 5))
                        return Error(400, lang, "Each rating must be from 0 to 5.", "يجب أن يكون كل تقييم من 0 إلى 5.");
                    if (f.Scores().All(x => x == 0))
                        return Error(400, lang, "Please rate at least one item.", "يرجى تقييم بند واحد على الأقل.");
                    store.Feedback[a.ID] = f;
                    return Ok(store.Detail(a, lang));
                }
            }));

            api.MapGet("Appointment/GetFeedbackStatistic", Guard((ctx, s, lang) =>
            {
                if (!Int(ctx, "AppointmentID", out int id)) return Error(400, lang, "Please give the appointment.", "يرجى تحديد الموعد.");
                lock (store.Gate)
                {
                    var a = store.Appointments.FirstOrDefault(x => x.ID == id);
                    if (a == null) return NoAppointment(lang);
                    var all = store.Feedback.Values.Where(f => store.Appointments.Any(x => x.ID == f.AppointmentID
                        && x.BusinessUnitID == a.BusinessUnitID && x.AppointmentTypeID == a.AppointmentTypeID)).ToList();
                    float Avg(Func<AppointmentFeedback, short> pick)
                    {
                        var values = all.Select(pick).Where(v => v != 0).ToList();
                        return values.Count == 0 ? 0f : (float)Math.Round(values.Average(v => (double)v), 2);
                    }
                    return Ok(new AppointmentFeedbackStatistics(Avg(f => f.PCCClinicEfficiency), Avg(f => f.PCCClinicCompletionSpeed),
                        Avg(f => f.PCCClinicProfessionalism), Avg(f => f.PCCReceptionEfficiency), Avg(f => f.PCCReceptionCompletionSpeed),
                        Avg(f => f.PCCReceptionProfessionalism), store.SiteById(a.BusinessUnitID)?.In(lang), a.AppointmentTypeID,
                        store.TypeById(a.AppointmentTypeID)?.In(lang)));
                }
            }));

            api.MapGet("Appointment/GetWeekends", Guard((ctx, s, lang) =>
                Ok(data.WeekendDays.Select(w => new WeekendDay(w.Index, lang == 2 ? w.Name_Ar : w.Name_En)).ToList())));

            api.MapGet("Appointment/GetVacations", Guard((ctx, s, lang) =>
            {
                if (!Int(ctx, "BUID", out int id)) return Error(400, lang, "Please choose a site.", "يرجى اختيار موقع.");
                var site = store.SiteById(id);
                if (site == null) return NoSite(lang);
                // The site's vacation days from today for a year, yearly ones ("MM-dd") as dates.
                var today = Slots.Today;
                return Ok(Enumerable.Range(0, 366).Select(i => today.AddDays(i)).Where(d => Slots.IsVacation(site, d))
                    .Select(d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)).ToList());
            }));

            api.MapGet("Appointment/GetAvailableTimeSlots", Guard((ctx, s, lang) =>
            {
                if (!Slots.TryParseDate(ctx.Request.Query["AppointmentDateTime"].ToString(), lang, out var date))
                    return Error(400, lang, "The date is not valid.", "التاريخ غير صحيح.");
                if (!Int(ctx, "BusinessUnitID", out int siteId) || !Int(ctx, "AppointmentTypeID", out int typeId))
                    return Error(400, lang, "Please choose the site and the service.", "يرجى اختيار الموقع والخدمة.");
                var (site, type, error) = SiteAndType(store, siteId, typeId, lang);
                if (error != null) return error;
                lock (store.Gate)
                    return Ok(Slots.Free(store, site, type.ID, DateOnly.FromDateTime(date))
                        .Select(x => new TimeSlot(x.Start.ToString("%h", CultureInfo.InvariantCulture),
                            x.Start.ToString("mm", CultureInfo.InvariantCulture), x.Start.ToString("tt", CultureInfo.InvariantCulture)))
                        .ToList());
            }));

            // ---------- 22, 23: inquiries ----------

            api.MapGet("requeststatus/GetRequestStatus", Guard((ctx, s, lang) =>
            {
                var number = ctx.Request.Query["requestNumber"].ToString().Trim();
                if (number.Length == 0) return Error(400, lang, "Please enter the request number.", "يرجى إدخال رقم الطلب.");
                var r = data.RequestStatuses.FirstOrDefault(x => string.Equals(x.RequestNumber, number, StringComparison.OrdinalIgnoreCase));
                if (r != null) return Ok(lang == 2 ? r.Status_Ar : r.Status_En);
                lock (store.Gate)
                {
                    var a = store.Appointments.FirstOrDefault(x => string.Equals(x.AppointmentNumber, number, StringComparison.OrdinalIgnoreCase));
                    if (a != null) return Ok(store.StatusName(a.StatusID, lang));
                }
                return Error(404, lang, $"No request with the number {number} was found.", $"لم يتم العثور على طلب بالرقم {number}.");
            }));

            api.MapGet("TDMResultInquiry/GetResult", (HttpContext ctx) =>
            {
                int lang = Lang(ctx);
                IResult Fail(int status, string en, string ar) => Results.Json(new ErrorMessage(lang == 2 ? ar : en), Json, statusCode: status);
                // The app asks with its session first, then opens the same URL without the header (the download).
                if (ctx.Request.Headers.ContainsKey("SessionID") && store.FindSession(ctx.Request.Headers["SessionID"].ToString()) == null)
                    return Fail(401, SessionEndedEn, SessionEndedAr);
                var number = ctx.Request.Query["requestNumber"].ToString().Trim();
                var idNumber = ctx.Request.Query["idNumber"].ToString().Trim();
                if (number.Length == 0 || idNumber.Length == 0 || !Int(ctx, "idNumberType", out int idType))
                    return Fail(400, "Please enter the request number, the ID type and the ID number.", "يرجى إدخال رقم الطلب ونوع الهوية ورقم الهوية.");
                var r = data.TdmResults.FirstOrDefault(x => string.Equals(x.RequestNumber, number, StringComparison.OrdinalIgnoreCase)
                    && x.IDNumberType == idType && string.Equals(x.IDNumber, idNumber, StringComparison.OrdinalIgnoreCase));
                if (r == null)
                    return Fail(404, "No result matches this request number and ID.", "لا توجد نتيجة تطابق رقم الطلب والهوية.");
                if (!r.Ready)
                    return Fail(409, "The result is not ready yet. Please try again later.", "النتيجة غير جاهزة بعد. يرجى المحاولة لاحقاً.");
                var idName = data.IDNumberTypes.FirstOrDefault(t => t.ID == idType)?.In(lang);
                ctx.Response.Headers.ContentDisposition = $"attachment; filename=\"TDM-{Regex.Replace(r.RequestNumber, @"[^A-Za-z0-9_-]", "")}.html\"";
                return Results.Content(Pages.TdmReport(r, idName, lang), "text/html; charset=utf-8");
            });

            // ---------- 24: training ----------

            api.MapPost("TrainingProgram/Register", GuardAsync(async (ctx, s, lang) =>
            {
                var form = await Body<TrainingRegistration>(ctx);
                return form == null ? BadRequest(lang) : Register(store, form, lang);
            }));

            // ---------- 25: the calendar page (no session, no lang) ----------

            app.MapGet(CalendarPath + "AppointmentCalendar.aspx", (HttpContext ctx) =>
            {
                IResult Page(int status, string heading, string message) =>
                    Results.Content(Pages.Calendar(heading, null, message), "text/html; charset=utf-8", statusCode: status);
                var q = ctx.Request.Query;
                if (!Int(ctx, "BusinessUnitID", out int siteId) || !Int(ctx, "AppointmentTypeID", out int typeId))
                    return Page(400, null, "The site or the service is missing. / الموقع أو الخدمة غير محددة.");
                var dateText = q["AppointmentDateTime"].ToString().Trim();
                if (!DateTime.TryParseExact(dateText, new[] { "MM/dd/yyyy", "M/d/yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var from)
                    && !Slots.TryParseDate(dateText, 1, out from))
                    return Page(400, null, "The date is not valid. / التاريخ غير صحيح.");
                var site = store.SiteById(siteId);
                var type = store.TypeById(typeId);
                if (site == null || type == null) return Page(404, null, "There is no such site or service. / الموقع أو الخدمة غير موجودة.");
                var heading = $"{site.Value_En} — {type.Name_En} / {site.Value_Ar} — {type.Name_Ar}";
                if (!site.Categories.Contains(type.CategoryID))
                    return Page(400, heading, "This site does not offer this service. / هذا الموقع لا يقدم هذه الخدمة.");
                List<(DateOnly, List<(DateTime, int)>)> days;
                lock (store.Gate) days = Slots.FreeFrom(store, site, type.ID, DateOnly.FromDateTime(from));
                return Results.Content(Pages.Calendar(heading, days, null), "text/html; charset=utf-8");
            });
        }

        // ---------- #14: booking ----------

        static IResult Book(Store store, NewAppointment f, Session s, int lang)
        {
            var (site, type, error) = SiteAndType(store, f.BusinessUnitID, f.AppointmentTypeID, lang);
            if (error != null) return error;
            if (!Store.Channels.Contains(f.AppointmentChannelID))
                return Error(400, lang, "The booking channel is not valid.", "قناة الحجز غير صحيحة.");

            int rows = 1;
            if (type.IsCompany)
            {
                if (f.RelatedToBusinessUnitID == null || !store.Data.Companies.Any(c => c.ID == f.RelatedToBusinessUnitID
                        && c.SiteID == site.ID && c.TypeID == Store.CompanyTypeID))
                    return Error(400, lang, "Please choose a company of this site.", "يرجى اختيار شركة تابعة لهذا الموقع.");
                if (string.IsNullOrWhiteSpace(f.RequesterName))
                    return Error(400, lang, "Please enter the requester's name.", "يرجى إدخال اسم مقدم الطلب.");
                if (!Store.IsEmail(f.RequesterEmail))
                    return Error(400, lang, "Please enter a valid email address.", "يرجى إدخال بريد إلكتروني صحيح.");
                if (!Store.IsMobile(f.RequesterContactNumber))
                    return Error(400, lang, "Please enter a valid contact mobile number.", "يرجى إدخال رقم جوال صحيح للتواصل.");
                if (f.AppointmentTypeID == 2)
                {
                    if (f.NumberOfTests < 1 || f.NumberOfTests > 100)
                        return Error(400, lang, "The number of tests must be from 1 to 100.", "يجب أن يكون عدد الفحوصات من 1 إلى 100.");
                    rows = f.NumberOfTests;
                }
            }
            else
            {
                var (en, ar) = store.CheckId(f.IDNumberType, f.IDNumber);
                if (en != null) return Error(400, lang, en, ar);
                if (string.IsNullOrWhiteSpace(f.FirstName) || string.IsNullOrWhiteSpace(f.FourthName))
                    return Error(400, lang, "Please enter the first and the last name.", "يرجى إدخال الاسم الأول واسم العائلة.");
                if (!Store.IsMobile(f.MobileNumber))
                    return Error(400, lang, "Please enter a valid mobile number.", "يرجى إدخال رقم جوال صحيح.");
                f.RequesterContactNumber ??= f.MobileNumber;
                f.RequesterName ??= string.Join(" ", new[] { f.FirstName, f.SecondName, f.ThirdName, f.FourthName }
                    .Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()));
            }

            // The time as posted, without an offset (a UTC time is taken as the server's local time).
            var at = DateTime.SpecifyKind(f.AppointmentDateTime.Kind == DateTimeKind.Utc ? f.AppointmentDateTime.ToLocalTime() : f.AppointmentDateTime,
                DateTimeKind.Unspecified);
            f.AppointmentDateTime = at;
            if (at <= DateTime.Now)
                return Error(400, lang, "That time has passed. Please choose another.", "لقد مضى هذا الوقت. يرجى اختيار وقت آخر.");
            lock (store.Gate)
            {
                if (!Slots.Starts(store, site, DateOnly.FromDateTime(at)).Contains(at))
                    return Error(400, lang, "The site does not take appointments at that time.", "لا يستقبل الموقع مواعيد في هذا الوقت.");
                int left = site.Capacity - Slots.Held(store, site.ID, type.ID, at);
                if (left < rows)
                    return left <= 0
                        ? Error(409, lang, "That time is already taken. Please choose another.", "هذا الوقت محجوز. يرجى اختيار وقت آخر.")
                        : Error(409, lang, $"Only {left} places are left at that time.", $"بقي {left} أماكن فقط في هذا الوقت.");
                var made = Enumerable.Range(0, rows).Select(_ => store.AddAppointment(f, s.MobileNumber)).ToList();
                return Ok(made.Select(a => store.Detail(a, lang)).ToList());
            }
        }

        // ---------- #24: training registration ----------

        static IResult Register(Store store, TrainingRegistration f, int lang)
        {
            var data = store.Data;
            if (!data.PCCs.Any(p => p.ID == f.PCCID) || !data.JobTitles.Any(j => j.ID == f.JobTitleID)
                || !data.ExperienceLevels.Any(l => l.ID == f.ExperienceLevelID))
                return Error(400, lang, "Please choose the centre, the job title and the experience level.", "يرجى اختيار المركز والمسمى الوظيفي ومستوى الخبرة.");
            var p = data.TrainingPrograms.FirstOrDefault(x => x.ID == f.TrainingProgramID);
            if (p == null) return Error(400, lang, "Please choose a training programme.", "يرجى اختيار برنامج تدريبي.");
            if (!p.OpenTo(f.JobTitleID, f.ExperienceLevelID, f.PCCID))
                return Error(400, lang, "This programme is not open to the chosen job title, level and centre.", "هذا البرنامج غير متاح للمسمى الوظيفي والمستوى والمركز المختارة.");
            var (en, ar) = store.CheckId(f.IDNumberType, f.IDNumber);
            if (en != null) return Error(400, lang, en, ar);
            if (string.IsNullOrWhiteSpace(f.Name)) return Error(400, lang, "Please enter the name.", "يرجى إدخال الاسم.");
            if (!Store.IsMobile(f.MobileNumber)) return Error(400, lang, "Please enter a valid mobile number.", "يرجى إدخال رقم جوال صحيح.");
            if (!Store.IsEmail(f.Email)) return Error(400, lang, "Please enter a valid email address.", "يرجى إدخال بريد إلكتروني صحيح.");
            if (f.IsByTrainingDepartment == true && string.IsNullOrWhiteSpace(f.TrainingDeptReferenceNumber))
                return Error(400, lang, "Please enter the training department's reference number.", "يرجى إدخال الرقم المرجعي لإدارة التدريب.");
            if (f.SuggestedTimeFrom > f.SuggestedTimeTo)
                return Error(400, lang, "The suggested start must not be after the suggested end.", "يجب ألا يكون تاريخ البداية المقترح بعد تاريخ النهاية.");
            lock (store.Gate)
            {
                if (store.Registrations.Any(r => r.Form.TrainingProgramID == p.ID
                        && string.Equals(r.Form.IDNumber?.Trim(), f.IDNumber.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return Error(409, lang, "This person is already registered for this programme.", "هذا الشخص مسجل في هذا البرنامج من قبل.");
                store.Registrations.Add(new Registration { Number = "TR" + (store.Registrations.Count + 1).ToString("D5"), Form = f });
            }
            return Ok(new TrainingProgramDetail(p.ID, lang == 2 ? p.Name_Ar : p.Name_En, p.OverallDuration, p.TotalPrice, p.IsPublish));
        }

        // ---------- helpers ----------

        const string SessionEndedEn = "Your session has ended. Please sign in again.";
        const string SessionEndedAr = "انتهت الجلسة. يرجى تسجيل الدخول مرة أخرى.";

        static int Lang(HttpContext ctx) => ctx.Request.Query["lang"].ToString().Trim() == "2" ? 2 : 1;

        static bool Int(HttpContext ctx, string name, out int value) =>
            int.TryParse(ctx.Request.Query[name].ToString().Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);

        static IResult Ok(object value) => Results.Json(value, Json);
        public static IResult Error(int status, int lang, string en, string ar) => Results.Json(lang == 2 ? ar : en, Json, statusCode: status);
        static IResult SessionEnded(int lang) => Error(401, lang, SessionEndedEn, SessionEndedAr);
        static IResult BadRequest(int lang) => Error(400, lang, "The request is not valid.", "الطلب غير صالح.");
        static IResult NoSite(int lang) => Error(404, lang, "There is no such site.", "هذا الموقع غير موجود.");
        static IResult NoAppointment(int lang) => Error(404, lang, "There is no such appointment.", "هذا الموعد غير موجود.");
        static IResult NotYours(int lang) => Error(403, lang, "This appointment is not yours.", "هذا الموعد لا يخصك.");

        /// <summary>The JSON body, or null when it is missing or not valid JSON of that shape.</summary>
        static async Task<T> Body<T>(HttpContext ctx) where T : class
        {
            try { return await JsonSerializer.DeserializeAsync<T>(ctx.Request.Body, Json); }
            catch (JsonException) { return null; }
        }

        static (Site, TypeData, IResult) SiteAndType(Store store, int siteId, int typeId, int lang)
        {
            var site = store.SiteById(siteId);
            if (site == null) return (null, null, NoSite(lang));
            var type = store.TypeById(typeId);
            if (type == null) return (null, null, Error(404, lang, "There is no such service.", "هذه الخدمة غير موجودة."));
            if (!site.Categories.Contains(type.CategoryID))
                return (null, null, Error(400, lang, "This site does not offer this service.", "هذا الموقع لا يقدم هذه الخدمة."));
            return (site, type, null);
        }

        /// <summary>The caller's appointment named by a query value (caller holds the store's lock).</summary>
        static (Appointment, IResult) Callers(Store store, HttpContext ctx, string name, Session s, int lang)
        {
            if (!Int(ctx, name, out int id)) return (null, Error(400, lang, "Please give the appointment.", "يرجى تحديد الموعد."));
            var a = store.Appointments.FirstOrDefault(x => x.ID == id);
            if (a == null) return (null, NoAppointment(lang));
            return store.IsCallers(a, s) ? (a, null) : (null, NotYours(lang));
        }
    }
}
