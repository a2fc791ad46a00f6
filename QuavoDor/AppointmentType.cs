/*
 * Describes a bookable appointment type with bilingual names, its service and category, a basic
 * price and a code.
 */
using QuavoDor.Helpers;
using Xamarin.Forms;

namespace QuavoDor
{
    public class AppointmentType
    {
        public int ID { get; set; }
        public string Name_En { get; set; }
        public string Name_Ar { get; set; }
        public string Name
        {
            // Returns Name_Ar only when the language is exactly "ar-EG"; any other value,
            // including null, returns Name_En.
            get { return Settings.Language == "ar-EG" ? Name_Ar : Name_En; }
            set { value = Settings.Language == "ar-EG" ? Name_Ar : Name_En; }
        }
        public string ServiceName { get; set; }
        public int ServiceID { get; set; }
        public string CategoryName { get; set; }
        public int CategoryID { get; set; }
        public decimal BasicPrice { get; set; }
        public string Code { get; set; }
    }
}
