/*
 * Holds a lookup entry with an ID and an Arabic and an English value.
 */
using QuavoDor.Helpers;

namespace QuavoDor
{
    public class LookupResponse
    {
        public int ID { get; set; }
        public string Value
        {
            // Returns Value_Ar only for exactly "ar-EG"; any other language returns Value_En.
            get { return Settings.Language == "ar-EG" ? Value_Ar : Value_En; }
            set { value = Settings.Language == "ar-EG" ? Value_Ar : Value_En; }
        }
        public string Value_Ar { get; set; }
        public string Value_En { get; set; }
    }
}
