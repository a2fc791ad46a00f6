/*
 * Declares the enums for languages, appointment status, type and channel, and ID types. Every
 * member has an explicit number, so casting it to int gives exactly that number, and renumbering a
 * member changes the integer.
 */
using Newtonsoft.Json;
using QuavoDor.Helpers;

namespace QuavoDor
{
    public enum Language { English = 1, Arabic = 2 };

    public enum AppointmentStatus
    {
        /// <summary>
        /// Status numbers end at 1294 and channel numbers start at 1295, so no status shares a
        /// value with a channel.
        /// </summary>
        Booked = 1289,
        Attended=1290,
        RequestCreated=1291,
        Completed=1292,
        Cancelled =1293,
        Expired=1294

    }

    public enum AppointmentTypes
    {
        PersonalEmploymentTest=1,
        CompanyEmploymentTest=2,
        PreMarriageTest=3,
        CompanyMobileLabVisit=4,
        StudyMissionDrugScreening=5,
        TherapeuticDrugMonitoring=6

    }
    public enum AppointmentChannel
    {
        Portal = 1295,
        Mobile = 1296,
        IVR = 1297
    }

    /// <summary>
    /// ID number types, as the server's lookup IDs.
    /// </summary>
    public enum IDType
    {
        NationalID = 530,
        Iqama = 1045,
        GccId = 30042,
        Passport = 683
    }

}
