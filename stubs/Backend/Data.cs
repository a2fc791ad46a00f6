// Stand-in for the QuavoDor backend server (replacement written from the app's client code):
// the shape of data.json and the JSON shapes the app sends and reads (names exactly as its C# classes).
using System.Reflection;
using System.Text.Json;

namespace QuavoDor.Backend
{
    // ---------- data.json ----------

    internal sealed class DataFile
    {
        public DataSettings Settings { get; set; } = new DataSettings();
        public List<Named> IDNumberTypes { get; set; } = new();
        public List<Named> PCCs { get; set; } = new();
        public List<Named> Categories { get; set; } = new();
        public List<TypeData> AppointmentTypes { get; set; } = new();
        public List<Site> Sites { get; set; } = new();
        public List<Company> Companies { get; set; } = new();
        public List<Named> JobTitles { get; set; } = new();
        public List<Named> ExperienceLevels { get; set; } = new();
        public List<Programme> TrainingPrograms { get; set; } = new();
        public List<WeekendData> WeekendDays { get; set; } = new();
        public List<StatusData> AppointmentStatuses { get; set; } = new();
        public List<RequestData> RequestStatuses { get; set; } = new();
        public List<TdmData> TdmResults { get; set; } = new();
        public List<SeedAppointment> Appointments { get; set; } = new();
        public List<AppointmentFeedback> Feedback { get; set; } = new();

        /// <summary>data.json beside the assembly (or the program's folder); else the copy embedded in the assembly.</summary>
        public static DataFile Load()
        {
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true,
            };
            var asm = typeof(DataFile).Assembly;
            foreach (var dir in new[] { Path.GetDirectoryName(asm.Location), AppContext.BaseDirectory })
            {
                if (string.IsNullOrEmpty(dir)) continue;
                var path = Path.Combine(dir, "data.json");
                if (File.Exists(path))
                    return JsonSerializer.Deserialize<DataFile>(File.ReadAllText(path), options);
            }
            using var stream = asm.GetManifestResourceStream("QuavoDor.Backend.data.json")
                ?? throw new FileNotFoundException("data.json not found beside " + asm.Location);
            return JsonSerializer.Deserialize<DataFile>(stream, options);
        }
    }

    internal sealed class DataSettings
    {
        public int SessionMinutes { get; set; } = 60;
        public int CodeMinutes { get; set; } = 5;
        public int HorizonDays { get; set; } = 30;
    }

    /// <summary>An ID with an English and an Arabic name (sent as LookupResponse).</summary>
    internal class Named
    {
        public int ID { get; set; }
        public string Value_En { get; set; }
        public string Value_Ar { get; set; }
        public string In(int lang) => lang == 2 ? Value_Ar : Value_En;
    }

    internal sealed class TypeData
    {
        public int ID { get; set; }
        public string Name_En { get; set; }
        public string Name_Ar { get; set; }
        public int CategoryID { get; set; }
        public decimal BasicPrice { get; set; }
        public string Code { get; set; }
        /// <summary>Company types (2, 4) book for a company of the site; the others for one person.</summary>
        public bool IsCompany { get; set; }
        public string In(int lang) => lang == 2 ? Name_Ar : Name_En;
    }

    internal sealed class Site : Named
    {
        public int PCCID { get; set; }
        public List<int> Categories { get; set; } = new();
        public string Opens { get; set; } = "08:00";
        public string Closes { get; set; } = "16:00";
        public int SlotMinutes { get; set; } = 30;
        public int Capacity { get; set; } = 1;
        /// <summary>"yyyy-MM-dd" once, or "MM-dd" every year.</summary>
        public List<string> Vacations { get; set; } = new();
    }

    internal sealed class Company : Named
    {
        public int SiteID { get; set; }
        public int TypeID { get; set; }
    }

    internal sealed class Programme
    {
        public int ID { get; set; }
        public string Name_En { get; set; }
        public string Name_Ar { get; set; }
        public decimal OverallDuration { get; set; }
        public double TotalPrice { get; set; }
        public bool IsPublish { get; set; }
        public List<int> JobTitles { get; set; } = new();
        public List<int> ExperienceLevels { get; set; } = new();
        public List<int> PCCs { get; set; } = new();
        public bool OpenTo(int job, int level, int pcc) =>
            IsPublish && JobTitles.Contains(job) && ExperienceLevels.Contains(level) && PCCs.Contains(pcc);
    }

    internal sealed class WeekendData
    {
        public int Index { get; set; }
        public string Name_En { get; set; }
        public string Name_Ar { get; set; }
    }

    internal sealed class StatusData
    {
        public int ID { get; set; }
        public string Name_En { get; set; }
        public string Name_Ar { get; set; }
    }

    internal sealed class RequestData
    {
        public string RequestNumber { get; set; }
        public string Status_En { get; set; }
        public string Status_Ar { get; set; }
    }

    internal sealed class TdmData
    {
        public string RequestNumber { get; set; }
        public int IDNumberType { get; set; }
        public string IDNumber { get; set; }
        public bool Ready { get; set; }
        public string PatientName_En { get; set; }
        public string PatientName_Ar { get; set; }
        public string SampleDate { get; set; }
        public string ReportDate { get; set; }
        public List<TdmValue> Values { get; set; } = new();
    }

    internal sealed class TdmValue
    {
        public string Test_En { get; set; }
        public string Test_Ar { get; set; }
        public string Result { get; set; }
        public string Unit { get; set; }
        public string Range { get; set; }
    }

    /// <summary>A seeded appointment: a fixed AppointmentDateTime, or InDays/Time from today (moved on to an open day).</summary>
    internal sealed class SeedAppointment : NewAppointment
    {
        public int ID { get; set; }
        public string AppointmentNumber { get; set; }
        public int StatusID { get; set; }
        public int? InDays { get; set; }
        public string Time { get; set; }
    }

    // ---------- what the app sends ----------

    internal sealed class AuthenticateBody
    {
        public string MobileNumber { get; set; }
        public int? Language { get; set; }
    }

    internal sealed class ValidateOtpBody
    {
        public int SmsTransactionID { get; set; }
        public string OtpCode { get; set; }
        public int? Language { get; set; }
    }

    internal class NewAppointment
    {
        public int BusinessUnitID { get; set; }
        public int AppointmentTypeID { get; set; }
        public DateTime AppointmentDateTime { get; set; }
        public int AppointmentChannelID { get; set; }
        public int? IDNumberType { get; set; }
        public string IDNumber { get; set; }
        public string FirstName { get; set; }
        public string SecondName { get; set; }
        public string ThirdName { get; set; }
        public string FourthName { get; set; }
        public string MobileNumber { get; set; }
        public int NumberOfTests { get; set; }
        public int? RelatedToBusinessUnitID { get; set; }
        public string RelatedToBusinessUnitLocation { get; set; }
        public string RequesterName { get; set; }
        public string RequesterEmail { get; set; }
        public string RequesterContactNumber { get; set; }
    }

    internal sealed class AppointmentFeedback
    {
        public int AppointmentID { get; set; }
        public short PCCClinicEfficiency { get; set; }
        public short PCCClinicCompletionSpeed { get; set; }
        public short PCCClinicProfessionalism { get; set; }
        public short PCCReceptionEfficiency { get; set; }
        public short PCCReceptionCompletionSpeed { get; set; }
        public short PCCReceptionProfessionalism { get; set; }
        public string Complaint { get; set; }
        public string Suggestion { get; set; }
        public short[] Scores() => new[] { PCCClinicEfficiency, PCCClinicCompletionSpeed, PCCClinicProfessionalism,
            PCCReceptionEfficiency, PCCReceptionCompletionSpeed, PCCReceptionProfessionalism };
    }

    internal sealed class TrainingRegistration
    {
        public int PCCID { get; set; }
        public bool? IsByTrainingDepartment { get; set; }
        public string TrainingDeptReferenceNumber { get; set; }
        public int IDNumberType { get; set; }
        public string IDNumber { get; set; }
        public string Name { get; set; }
        public string MobileNumber { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
        public string Email { get; set; }
        public int JobTitleID { get; set; }
        public int ExperienceLevelID { get; set; }
        public int TrainingProgramID { get; set; }
        public DateTime SuggestedTimeFrom { get; set; }
        public DateTime SuggestedTimeTo { get; set; }
        public string Notes { get; set; }
    }

    // ---------- what the app reads ----------

    internal sealed record LookupResponse(int ID, string Value_En, string Value_Ar);
    internal sealed record Authenticator(int ExpiryPeriodInMins, int TransactionID);
    internal sealed record Validator(string SessionID, DateTimeOffset SessionExpiryDate);
    internal sealed record WeekendDay(int Index, string DayName);
    internal sealed record TimeSlot(string Hour, string Minute, string ampm);
    internal sealed record TrainingProgramDetail(int ID, string Name, decimal OverallDuration, double TotalPrice, bool IsPublish);

    internal sealed record AppointmentType(int ID, string Name_En, string Name_Ar, string ServiceName, int ServiceID,
        string CategoryName, int CategoryID, decimal BasicPrice, string Code);

    internal sealed record AppointmentCategoryBusinessUnitModel(int ID, int? PCCID, int AppointmentCategoryID,
        string AppointmentCategoryName_Ar, string AppointmentCategoryName_En, int BusinessUnitID,
        string BusinessUnitName_Ar, string BusinessUnitName_En);

    internal sealed record LookupsList(List<LookupResponse> IDNumberTypes, List<LookupResponse> PCCs,
        List<AppointmentType> AppointmentTypes, List<LookupResponse> AppointmnetCategories, List<LookupResponse> JobTitles,
        List<LookupResponse> ExperienceLevels, List<AppointmentCategoryBusinessUnitModel> AppointmentCategoryBusinessUnitModels);

    internal sealed record AppointmentDetail(int ID, string AppointmentNumber, string Status, int StatusID,
        DateTime AppointmentDateTime, string BusinessUnitName, string AppointmentType, int AppointmentTypeID,
        decimal? EstimatedPrice, string PersonName, bool IsRated, string Category, int CategoryID);

    internal sealed record AppointmentFeedbackStatistics(float AVGPCCClinicEfficiency, float AVGPCCClinicCompletionSpeed,
        float AVGPCCClinicProfessionalism, float AVGPCCReceptionEfficiency, float AVGPCCReceptionCompletionSpeed,
        float AVGPCCReceptionProfessionalism, string BusinessUnitName, int AppointmentTypeID, string AppointmentTypeName);
}
