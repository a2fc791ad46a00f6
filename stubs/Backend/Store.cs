// Stand-in for the QuavoDor backend server (replacement written from the app's client code):
// one server instance's state. The data file is read at start; sign-in transactions, sessions,
// appointments, feedback and registrations live in memory and go with the instance.
using System.Security.Cryptography;
using System.Text.RegularExpressions;

namespace QuavoDor.Backend
{
    /// <summary>
    /// Store keeps the state of one server; SendCode, LastCode, CheckCode and FindSession hold the
    /// Gate lock while they work. The constructor copies the seeded appointments, gives any without
    /// a number QD plus six digits, and treats status 0 as Booked. It turns InDays into a date
    /// counted from today and moves that date forward up to 14 days until it reaches an open day of
    /// the site. SendCode issues a four-digit code and records it as that number's last code.
    /// CheckCode refuses a code that is unknown, used, expired or already wrong five times, and
    /// counts each wrong try. On success it marks the code used and opens a session whose start is
    /// cut to the whole second before SessionMinutes are added. Mobile keeps only the digits, drops
    /// a leading 00 and turns 05XXXXXXXX into 9665XXXXXXXX.
    /// </summary>
    internal sealed class Appointment : NewAppointment
    {
        public int ID { get; set; }
        public string AppointmentNumber { get; set; }
        public int StatusID { get; set; }
        /// <summary>The signed-in number that booked it.</summary>
        public string BookedBy { get; set; }
    }

    internal sealed class Session
    {
        public string ID { get; init; }
        public string MobileNumber { get; init; }
        public DateTimeOffset Expires { get; init; }
    }

    internal sealed class SmsTransaction
    {
        public int ID { get; init; }
        public string MobileNumber { get; init; }
        public string Code { get; init; }
        public DateTimeOffset Expires { get; init; }
        public int WrongTries { get; set; }
        public bool Used { get; set; }
    }

    internal sealed class Registration
    {
        public string Number { get; init; }
        public TrainingRegistration Form { get; init; }
    }

    internal sealed class Store
    {
        public const int Booked = 1289, Completed = 1292, Cancelled = 1293;
        public static readonly int[] Channels = { 1295, 1296, 1297 };
        /// <summary>The company type the app asks for (GetSamplingCenterOrganizations(…, 30)).</summary>
        public const int CompanyTypeID = 30;

        public readonly object Gate = new();
        public DataFile Data { get; }
        public List<Appointment> Appointments { get; } = new();
        public Dictionary<int, AppointmentFeedback> Feedback { get; } = new();
        public List<Registration> Registrations { get; } = new();
        readonly Dictionary<int, SmsTransaction> _transactions = new();
        readonly Dictionary<string, string> _lastCodes = new();
        readonly Dictionary<string, Session> _sessions = new();
        int _nextTransaction = RandomNumberGenerator.GetInt32(100000, 900000);
        int _nextAppointment;

        public Store(DataFile data)
        {
            Data = data;
            foreach (var s in data.Appointments)
            {
                var a = Copy(s, new Appointment());
                a.ID = s.ID;
                a.AppointmentNumber = s.AppointmentNumber ?? NumberFor(s.ID);
                a.StatusID = s.StatusID == 0 ? Booked : s.StatusID;
                a.BookedBy = Mobile(s.RequesterContactNumber ?? s.MobileNumber);
                if (s.InDays.HasValue)
                {
                    var site = SiteById(s.BusinessUnitID);
                    var day = DateOnly.FromDateTime(DateTime.Now).AddDays(s.InDays.Value);
                    for (int i = 0; i < 14 && site != null && !Slots.IsOpenDay(this, site, day, ignoreHorizon: true); i++)
                        day = day.AddDays(1);
                    a.AppointmentDateTime = day.ToDateTime(TimeOnly.Parse(s.Time ?? "10:00"));
                }
                Appointments.Add(a);
            }
            foreach (var f in data.Feedback) Feedback[f.AppointmentID] = f;
            _nextAppointment = Appointments.Count == 0 ? 1 : Appointments.Max(a => a.ID) + 1;
        }

        // ---------- sign-in ----------

        public SmsTransaction SendCode(string mobile)
        {
            lock (Gate)
            {
                var t = new SmsTransaction
                {
                    ID = _nextTransaction++,
                    MobileNumber = mobile,
                    Code = RandomNumberGenerator.GetInt32(0, 10000).ToString("D4"),
                    Expires = DateTimeOffset.Now.AddMinutes(Data.Settings.CodeMinutes),
                };
                _transactions[t.ID] = t;
                _lastCodes[Mobile(mobile)] = t.Code;
                return t;
            }
        }

        public string LastCode(string mobile)
        {
            lock (Gate) return _lastCodes.TryGetValue(Mobile(mobile) ?? "", out var c) ? c : null;
        }

        /// <summary>Null and a reason (English, Arabic) when the code does not open a session.</summary>
        public (Session, string, string) CheckCode(int transactionId, string code)
        {
            lock (Gate)
            {
                if (!_transactions.TryGetValue(transactionId, out var t) || t.Used)
                    return (null, "The code is not valid. Please request a new one.", "رمز التحقق غير صالح. يرجى طلب رمز جديد.");
                if (DateTimeOffset.Now > t.Expires || t.WrongTries >= 5)
                    return (null, "The code has expired. Please request a new one.", "انتهت صلاحية رمز التحقق. يرجى طلب رمز جديد.");
                if ((code ?? "").Trim() != t.Code)
                {
                    t.WrongTries++;
                    return (null, "The code is wrong.", "رمز التحقق غير صحيح.");
                }
                t.Used = true;
                var now = DateTimeOffset.Now;
                var s = new Session
                {
                    ID = Guid.NewGuid().ToString("N"),
                    MobileNumber = t.MobileNumber,
                    Expires = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond)).AddMinutes(Data.Settings.SessionMinutes),
                };
                _sessions[s.ID] = s;
                return (s, null, null);
            }
        }

        public Session FindSession(string id)
        {
            if (string.IsNullOrWhiteSpace(id)) return null;
            lock (Gate)
                return _sessions.TryGetValue(id.Trim(), out var s) && s.Expires > DateTimeOffset.Now ? s : null;
        }

        // ---------- appointments ----------

        public Appointment AddAppointment(NewAppointment form, string bookedBy)
        {
            var a = Copy(form, new Appointment());
            a.ID = _nextAppointment++;
            a.AppointmentNumber = NumberFor(a.ID);
            a.StatusID = Booked;
            a.BookedBy = bookedBy;
            Appointments.Add(a);
            return a;
        }

        static string NumberFor(int id) => "QD" + id.ToString("D6");

        public bool IsCallers(Appointment a, Session s) =>
            s.MobileNumber == a.BookedBy || s.MobileNumber == Mobile(a.MobileNumber) || s.MobileNumber == Mobile(a.RequesterContactNumber);

        public AppointmentDetail Detail(Appointment a, int lang)
        {
            var type = TypeById(a.AppointmentTypeID);
            var category = Data.Categories.FirstOrDefault(c => c.ID == type?.CategoryID);
            var status = Data.AppointmentStatuses.FirstOrDefault(x => x.ID == a.StatusID);
            var person = type != null && type.IsCompany
                ? a.RequesterName
                : string.Join(" ", new[] { a.FirstName, a.SecondName, a.ThirdName, a.FourthName }
                    .Where(n => !string.IsNullOrWhiteSpace(n)).Select(n => n.Trim()));
            return new AppointmentDetail(a.ID, a.AppointmentNumber, lang == 2 ? status?.Name_Ar : status?.Name_En, a.StatusID,
                a.AppointmentDateTime, SiteById(a.BusinessUnitID)?.In(lang), type?.In(lang), a.AppointmentTypeID,
                type?.BasicPrice, person, Feedback.ContainsKey(a.ID), category?.In(lang), category?.ID ?? 0);
        }

        public string StatusName(int statusId, int lang)
        {
            var s = Data.AppointmentStatuses.FirstOrDefault(x => x.ID == statusId);
            return s == null ? statusId.ToString() : lang == 2 ? s.Name_Ar : s.Name_En;
        }

        // ---------- look-ups ----------

        public Site SiteById(int id) => Data.Sites.FirstOrDefault(s => s.ID == id);
        public TypeData TypeById(int id) => Data.AppointmentTypes.FirstOrDefault(t => t.ID == id);

        public List<AppointmentType> Types(int lang) => Data.AppointmentTypes.Select(t =>
            new AppointmentType(t.ID, t.Name_En, t.Name_Ar, t.In(lang), t.ID,
                Data.Categories.FirstOrDefault(c => c.ID == t.CategoryID)?.In(lang), t.CategoryID, t.BasicPrice, t.Code)).ToList();

        public List<AppointmentCategoryBusinessUnitModel> SiteCategories() =>
            Data.Sites.SelectMany(s => s.Categories.Select(cid => (s, c: Data.Categories.FirstOrDefault(c => c.ID == cid))))
                .Where(x => x.c != null)
                .Select(x => new AppointmentCategoryBusinessUnitModel(x.s.ID * 100 + x.c.ID, x.s.PCCID, x.c.ID,
                    x.c.Value_Ar, x.c.Value_En, x.s.ID, x.s.Value_Ar, x.s.Value_En)).ToList();

        public static List<LookupResponse> Lookups(IEnumerable<Named> items) =>
            items.Select(n => new LookupResponse(n.ID, n.Value_En, n.Value_Ar)).ToList();

        // ---------- rules on what people type ----------

        /// <summary>Digits of a mobile number in the 9665XXXXXXXX form ("+966…", "00966…" and "05…" are taken too); null if empty.</summary>
        public static string Mobile(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) return null;
            var d = new string(number.Where(char.IsDigit).ToArray());
            if (d.StartsWith("00")) d = d.Substring(2);
            if (d.Length == 10 && d.StartsWith("05")) d = "966" + d.Substring(1);
            return d;
        }

        public static bool IsMobile(string number) => Regex.IsMatch(Mobile(number) ?? "", @"^9665\d{8}$");

        public static bool IsEmail(string email) =>
            !string.IsNullOrWhiteSpace(email) && Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        /// <summary>Saudi national ID (starts with 1) or Iqama (starts with 2): ten digits with a Luhn check digit.</summary>
        public static bool IsSaudiId(string id, int type)
        {
            id = id?.Trim() ?? "";
            if (!Regex.IsMatch(id, @"^\d{10}$") || id[0] != (type == 530 ? '1' : '2')) return false;
            int sum = 0;
            for (int i = 0; i < 10; i++)
            {
                int d = id[i] - '0';
                if (i % 2 == 0) { d *= 2; if (d > 9) d -= 9; }
                sum += d;
            }
            return sum % 10 == 0;
        }

        /// <summary>Null when the ID type and number go together, else the reason (English, Arabic).</summary>
        public (string, string) CheckId(int? type, string number)
        {
            if (type == null || !Data.IDNumberTypes.Any(t => t.ID == type))
                return ("Please choose a valid ID type.", "يرجى اختيار نوع هوية صحيح.");
            if (string.IsNullOrWhiteSpace(number))
                return ("Please enter the ID number.", "يرجى إدخال رقم الهوية.");
            if ((type == 530 || type == 1045) && !IsSaudiId(number, type.Value))
                return type == 530
                    ? ("The national ID number is not valid.", "رقم الهوية الوطنية غير صحيح.")
                    : ("The Iqama number is not valid.", "رقم الإقامة غير صحيح.");
            if (!Regex.IsMatch(number.Trim(), @"^[A-Za-z0-9]{5,20}$"))
                return ("The ID number is not valid.", "رقم الهوية غير صحيح.");
            return (null, null);
        }

        static T Copy<T>(NewAppointment from, T to) where T : NewAppointment
        {
            foreach (var p in typeof(NewAppointment).GetProperties())
                p.SetValue(to, p.GetValue(from));
            return to;
        }
    }
}
