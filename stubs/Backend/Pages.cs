// Stand-in for the QuavoDor backend server (replacement written from the app's client code):
// the two HTML documents it serves: the appointment calendar page (the second server's
// AppointmentCalendar.aspx) and the TDM result report.
// The calendar page's script is plain ES5 for a simple script engine: one document-level click
// listener, getAttribute, getElementById and `.value =`.
using System.Globalization;
using System.Net;
using System.Text;

namespace QuavoDor.Backend
{
    /// <summary>
    /// Both pages are built as strings with a StringBuilder, and every piece of caller text goes
    /// through H, which HTML-encodes it and turns null into empty text. Calendar writes one div per
    /// day and one button per free slot, whose value is the start time in SlotFormat. When any
    /// button carrying a value is clicked, the inline script copies that value into the hidden
    /// hf_currentdatetime field, moves the chosen class to that button and shows its data-label.
    /// The Arabic day headings fall back to the invariant culture when ar-EG is missing. TdmReport
    /// uses Arabic text, right-to-left direction and Arabic names when lang is 2, and English
    /// otherwise.
    /// </summary>
    internal static class Pages
    {
        /// <summary>The value a slot button carries, one of the formats the app parses.</summary>
        public const string SlotFormat = "MM/dd/yyyy h:mm:ss tt";

        static string H(string text) => WebUtility.HtmlEncode(text ?? "");

        const string Style =
            "body{font-family:sans-serif;margin:12px}h1{font-size:1.2em}h2{font-size:1em;margin:14px 0 6px}" +
            "button.slot{margin:3px;padding:8px 10px;border:1px solid #888;border-radius:4px;background:#fff}" +
            "button.chosen{background:#2a7;color:#fff}";

        const string Script =
            "var chosenButton = null;\n" +
            "document.addEventListener('click', function (e) {\n" +
            "  var t = e.target;\n" +
            "  if (!t || !t.getAttribute || String(t.tagName).toUpperCase() !== 'BUTTON') { return; }\n" +
            "  var v = t.getAttribute('value');\n" +
            "  if (!v) { return; }\n" +
            "  document.getElementById('hf_currentdatetime').value = v;\n" +
            "  if (chosenButton) { chosenButton.setAttribute('class', 'slot'); }\n" +
            "  t.setAttribute('class', 'slot chosen');\n" +
            "  chosenButton = t;\n" +
            "  document.getElementById('chosen').textContent = 'Chosen / الموعد المختار: ' + t.getAttribute('data-label');\n" +
            "});\n";

        /// <summary>The calendar: free slots grouped by day, or a message when there are none (or the query is wrong).</summary>
        public static string Calendar(string heading, List<(DateOnly Day, List<(DateTime Start, int Left)> Slots)> days, string message)
        {
            var inv = CultureInfo.InvariantCulture;
            var ar = Arabic();
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html>\n<html lang=\"en\">\n<head>\n<meta charset=\"utf-8\">\n")
              .Append("<meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">\n")
              .Append("<title>Appointment calendar</title>\n<style>").Append(Style).Append("</style>\n</head>\n<body>\n")
              .Append("<h1>Choose a time / اختر الوقت</h1>\n");
            if (!string.IsNullOrEmpty(heading)) sb.Append("<p id=\"heading\">").Append(H(heading)).Append("</p>\n");
            sb.Append("<input type=\"hidden\" id=\"hf_currentdatetime\" name=\"hf_currentdatetime\">\n");
            if (days == null || days.Count == 0)
            {
                sb.Append("<p id=\"message\">").Append(H(message ?? "No free times. / لا توجد مواعيد متاحة.")).Append("</p>\n");
            }
            else
            {
                sb.Append("<p id=\"chosen\">No time chosen yet. / لم يتم اختيار موعد بعد.</p>\n");
                foreach (var (day, slots) in days)
                {
                    var date = day.ToDateTime(TimeOnly.MinValue);
                    sb.Append("<div class=\"day\" data-date=\"").Append(date.ToString("MM/dd/yyyy", inv)).Append("\">\n<h2>")
                      .Append(H(date.ToString("dddd, MMMM d, yyyy", inv))).Append(" / ").Append(H(date.ToString("dddd d MMMM yyyy", ar)))
                      .Append("</h2>\n");
                    foreach (var (start, left) in slots)
                    {
                        var label = start.ToString("dddd MM/dd/yyyy h:mm tt", inv);
                        sb.Append("<button type=\"button\" class=\"slot\" value=\"").Append(H(start.ToString(SlotFormat, inv)))
                          .Append("\" data-label=\"").Append(H(label)).Append("\" data-left=\"").Append(left).Append("\">")
                          .Append(H(start.ToString("h:mm tt", inv))).Append("</button>\n");
                    }
                    sb.Append("</div>\n");
                }
            }
            sb.Append("<script>\n").Append(Script).Append("</script>\n</body>\n</html>\n");
            return sb.ToString();
        }

        /// <summary>The report document of a ready TDM result, in the asked language.</summary>
        public static string TdmReport(TdmData r, string idTypeName, int lang)
        {
            bool a = lang == 2;
            string T(string en, string arText) => a ? arText : en;
            var sb = new StringBuilder();
            sb.Append("<!DOCTYPE html>\n<html lang=\"").Append(a ? "ar" : "en").Append("\" dir=\"").Append(a ? "rtl" : "ltr").Append("\">\n")
              .Append("<head>\n<meta charset=\"utf-8\">\n<title>").Append(H(T("TDM result report", "تقرير نتيجة مراقبة الأدوية العلاجية")))
              .Append(" ").Append(H(r.RequestNumber)).Append("</title>\n")
              .Append("<style>body{font-family:sans-serif}table{border-collapse:collapse}td,th{border:1px solid #999;padding:4px 8px}</style>\n")
              .Append("</head>\n<body>\n<h1>").Append(H(T("Therapeutic drug monitoring (TDM) result", "نتيجة مراقبة الأدوية العلاجية"))).Append("</h1>\n<table id=\"patient\">\n");
            void Row(string en, string arText, string value) =>
                sb.Append("<tr><th>").Append(H(T(en, arText))).Append("</th><td>").Append(H(value)).Append("</td></tr>\n");
            Row("Request number", "رقم الطلب", r.RequestNumber);
            Row("Patient", "المريض", a ? r.PatientName_Ar : r.PatientName_En);
            Row("ID type", "نوع الهوية", idTypeName);
            Row("ID number", "رقم الهوية", r.IDNumber);
            Row("Sample date", "تاريخ العينة", r.SampleDate);
            Row("Report date", "تاريخ التقرير", r.ReportDate);
            sb.Append("</table>\n<h2>").Append(H(T("Results", "النتائج"))).Append("</h2>\n<table id=\"results\">\n<tr><th>")
              .Append(H(T("Test", "الفحص"))).Append("</th><th>").Append(H(T("Result", "النتيجة"))).Append("</th><th>")
              .Append(H(T("Unit", "الوحدة"))).Append("</th><th>").Append(H(T("Reference range", "المدى المرجعي"))).Append("</th></tr>\n");
            foreach (var v in r.Values)
                sb.Append("<tr><td>").Append(H(a ? v.Test_Ar : v.Test_En)).Append("</td><td>").Append(H(v.Result)).Append("</td><td>")
                  .Append(H(v.Unit)).Append("</td><td>").Append(H(v.Range)).Append("</td></tr>\n");
            sb.Append("</table>\n</body>\n</html>\n");
            return sb.ToString();
        }

        static CultureInfo Arabic()
        {
            try { return CultureInfo.GetCultureInfo("ar-EG"); } catch (CultureNotFoundException) { return CultureInfo.InvariantCulture; }
        }
    }
}
