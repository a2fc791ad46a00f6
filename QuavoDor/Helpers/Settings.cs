/*
 * Persists session, profile, language, base URL, reminder and onboarding values as key-value pairs
 * through the settings plugin. Each property is a pass-through: its getter calls GetValueOrDefault
 * with a fixed key and a default, and its setter calls AddOrUpdateValue with the same key. Nothing
 * is held in this class, so every read goes back to the plugin's store. A property reaches its
 * earlier stored value only while its key string stays the same.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace QuavoDor.Helpers
{
	/// <summary>
	/// This is the Settings static class that can be used in your Core solution or in any
	/// of your client applications. All settings are laid out the same exact way with getters
	/// and setters. 
	/// </summary>
	public static class Settings
	{
		/// <summary>
		/// Resolved from CrossSettings.Current on each access instead of being kept in a field, so
		/// every getter and setter uses whatever instance the plugin exposes at that moment.
		/// </summary>
		private static ISettings AppSettings
		{
			get
			{
				return CrossSettings.Current;
			}
		}

		#region Setting Constants
		/// <summary>
		/// Key strings are the names that values are stored under; changing one leaves earlier
		/// values unreachable, and the getter then falls back to its default.
		/// </summary>
		private const string SessionIdKey = "session_id";
		/// <summary>
		/// Returned when nothing is stored under the key, so callers get an empty string, not null,
		/// before the first write.
		/// </summary>
		private static readonly string SessionIdKeyDefault = string.Empty;

		private static string SessionExpiryDateKey = "session_expiry";
		private static readonly string SessionExpiryDateKeyDefault = string.Empty;
		public static string SessionId
		{
			get
			{
				return AppSettings.GetValueOrDefault(SessionIdKey, SessionIdKeyDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(SessionIdKey, value);
			}
		}
		/// <summary>
		/// Kept as a raw string; no date parsing or formatting happens here, so writers and readers
		/// must agree on the format.
		/// </summary>
		public static string SessionExpiryDate
		{
			get
			{
				return AppSettings.GetValueOrDefault(SessionExpiryDateKey, SessionExpiryDateKeyDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(SessionExpiryDateKey, value);
			}
		}

		private const string AppointmentReminderJsonKey = "appointment_reminder_json_key";
		private static readonly string AppointmentReminderJsonKeyDefault = string.Empty;

		/// <summary>
		/// Holds the reminders as one JSON string; this class neither serializes nor checks it, so
		/// callers deserialize it and must handle the empty default.
		/// </summary>
		public static string AppointmentRemindersJson
		{
			get
			{
				return AppSettings.GetValueOrDefault(AppointmentReminderJsonKey, AppointmentReminderJsonKeyDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(AppointmentReminderJsonKey, value);
			}
		}

		private const string BaseCalendarUrlKey = "base_calendar_url_key";
		private static readonly string BaseCalendarUrlKeyDefault = string.Empty;

		public static string BaseCalendarUrl
		{
			get
			{
				return AppSettings.GetValueOrDefault(BaseCalendarUrlKey, BaseCalendarUrlKeyDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(BaseCalendarUrlKey, value);
			}
		}

		private const string BaseUrlKey = "base_url_key";
		private static readonly string BaseUrlKeyDefault = string.Empty;

		public static string BaseUrl
		{
			get
			{
				return AppSettings.GetValueOrDefault(BaseUrlKey, BaseUrlKeyDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(BaseUrlKey, value);
			}
		}
		private const string LanguageKey = "language_key";
		private static readonly string LanguageDefault = string.Empty;

		/// <summary>
		/// Stored as a string, not as the Language enum, so callers map between the text and
		/// Language values.
		/// </summary>
		public static string Language
		{
			get
			{
				return AppSettings.GetValueOrDefault(LanguageKey, LanguageDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(LanguageKey, value);
			}
		}
		private static string ShowOnBoardingScreenForFirstTimeKey = "show_on_boarding_screen_key";
		/// <summary>
		/// The default is the string "true", not a bool, so until a value is written the getter
		/// yields "true" and callers must compare strings.
		/// </summary>
		private static readonly string ShowOnBoardingScreenForFirstTimeDefault = "true";

		public static string ShowOnBoardingScreenForFirstTime
		{
			get
			{
				return AppSettings.GetValueOrDefault(ShowOnBoardingScreenForFirstTimeKey, ShowOnBoardingScreenForFirstTimeDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(ShowOnBoardingScreenForFirstTimeKey, value);
			}
		}
		private const string IDNumberTypeKey = "id_number_type_key";
		/// <summary>
		/// Zero matches no IDType member, so casting a read taken before any write gives a value
		/// outside the enum's named members.
		/// </summary>
		private static readonly int IDNumberTypeKeyDefault = 0;

		/// <summary>
		/// Held as an int rather than IDType, so callers cast; storing IDType.NationalID writes
		/// 530, and reading it back gives 530.
		/// </summary>
		public static int IDNumberType
		{
			get
			{
				return AppSettings.GetValueOrDefault(IDNumberTypeKey, IDNumberTypeKeyDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(IDNumberTypeKey, value);
			}
		}

		private const string IDNumberKey = "id_number_key";
		private static readonly string IDNumberDefault = string.Empty;

		public static string IDNumber
		{
			get
			{
				return AppSettings.GetValueOrDefault(IDNumberKey, IDNumberDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(IDNumberKey, value);
			}
		}

		private const string FirstNameKey = "first_name_key ";
		private static readonly string FirstNameDefault = string.Empty;

		public static string FirstName
		{
			get
			{
				return AppSettings.GetValueOrDefault(FirstNameKey, FirstNameDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(FirstNameKey, value);
			}
		}

		private const string SecondNameKey = "second_name_key";
		private static readonly string SecondNameDefault = string.Empty;

		public static string SecondName
		{
			get
			{
				return AppSettings.GetValueOrDefault(SecondNameKey, SecondNameDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(SecondNameKey, value);
			}
		}

		private const string ThirdNameKey = "third_name_key";
		private static readonly string ThirdNameDefault = string.Empty;

		public static string ThirdName
		{
			get
			{
				return AppSettings.GetValueOrDefault(ThirdNameKey, ThirdNameDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(ThirdNameKey, value);
			}
		}

		private const string FourthNameKey = "fourth_name_key";
		private static readonly string FourthNameDefault = string.Empty;

		public static string FourthName
		{
			get
			{
				return AppSettings.GetValueOrDefault(FourthNameKey, FourthNameDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(FourthNameKey, value);
			}
		}

		private const string MobileNumberKey = "mobile_number_key";
		private static readonly string MobileNumberDefault = string.Empty;

		/// <summary>
		/// Kept as a string, which keeps leading zeros and a plus sign that an integer would drop.
		/// </summary>
		public static string MobileNumber
		{
			get
			{
				return AppSettings.GetValueOrDefault(MobileNumberKey, MobileNumberDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(MobileNumberKey, value);
			}
		}
		private const string RequesterNameKey = "requester_name_key";
		private static readonly string RequesterNameDefault = string.Empty;

		public static string RequesterName
		{
			get
			{
				return AppSettings.GetValueOrDefault(RequesterNameKey, RequesterNameDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(RequesterNameKey, value);
			}
		}

		private const string RequesterContactNumberKey = "requester_contact_number_key";
		private static readonly string RequesterContactNumberDefault = string.Empty;

		public static string RequesterContactNumber
		{
			get
			{
				return AppSettings.GetValueOrDefault(RequesterContactNumberKey, RequesterContactNumberDefault);
			}
			set
			{
				AppSettings.AddOrUpdateValue(RequesterContactNumberKey, value);
			}
		}
		#endregion
	}
}
