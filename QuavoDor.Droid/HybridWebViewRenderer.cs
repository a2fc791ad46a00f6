/*
 * Renders HybridWebView as a native Android WebView showing an inline jQuery datetimepicker page.
 * The element's locale, date limits, disabled weekdays and dates, and allowed times are formatted
 * into an HTML template. The page is loaded with a base URL in the app's asset Content folder, so
 * its relative script and stylesheet links resolve there. When the user picks a value, the page
 * calls jsBridge.invokeAction, and JSBridge forwards the text to the element.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Webkit;
using Java.Interop;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
[assembly: ExportRenderer(typeof(QuavoDor.HybridWebView), typeof(QuavoDor.Droid.HybridWebViewRenderer))]


namespace QuavoDor.Droid
{
    public class HybridWebViewRenderer : ViewRenderer<HybridWebView, Android.Webkit.WebView>
    {


        /// <summary>
        /// Composite format string: doubled braces become literal JavaScript braces. {0} is the
        /// locale, {1} and {2} the min and max dates, and {3}, {4} and {5} are placed inside array
        /// brackets, so they must already be comma-separated JavaScript literals. A single
        /// unescaped brace added here makes string.Format throw.
        /// </summary>
        const string HtmlSrc = @"<!DOCTYPE html>
<html>
    <head>
        <meta charset=""UTF-8"">
        <meta name = ""viewport"" content=""width=device-width, initial-scale=1.0"">

        <link rel = ""stylesheet"" type=""text/css"" href=""jquery.datetimepicker.min.css""/>


    </head>

    <body>
        <p>
			<input id = ""datetimepicker3"" type=""text"" style=""display: none;"">
			<input type=""text"" >
         
        <script src = ""jquery.min.js"" ></script>
        <script src=""jquery.datetimepicker.full.min.js""></script>

        <script>
            /*jslint browser:true*/
            /*global jQuery, document*/

            jQuery(document).ready(function () {{
            'use strict';


           jQuery.datetimepicker.setLocale('{0}');
            jQuery('#datetimepicker3').datetimepicker({{
i18n:{{ ar:{{
                        
                      
                    
    months:['يناير', 'فبراير' ,'مارس','أبريل','مايو','يونيه','يوليو','أغسطس', 'سبتمبر','أكتوبر','نوفمبر','ديسمبر'],
dayOfWeek: [""الأحد"", ""الأتنين"", ""الثلاثاء"", ""الأربعاء"", ""الخميس"", ""الجمعة"", ""السبت""],
				dayOfWeekShort: [""ح"",""ن"", ""ث"", ""ع"", ""خ"", ""ج"", ""س"" ]

				
}}
}},
					  format: 'd.m.Y H:i',
                    dayOfWeekStart : 0,
					  minDate: '{1}', // today
					  maxDate: '{2}',
                      disabledWeekDays: [{3}],
                        disabledDates:[{4}],
                    formatDate: 'd.m.Y',
                    formatTime:'g:i a',
                    allowTimes:[{5}],
					  inline: true,
					  
					  onChangeDateTime: function(dp, $input) {{
                    jsBridge.invokeAction($input.val());
                }}
            }});
        }});
        </script>
    </body>
</html> ";




        protected override void OnElementChanged(ElementChangedEventArgs<HybridWebView> e)
        {
            base.OnElementChanged(e);

            // The native view is created once per renderer. JavaScript must be enabled for both
            // the picker and the bridge.
            if (Control == null)
            {

                var webView = new Android.Webkit.WebView(Forms.Context);
                webView.Settings.JavaScriptEnabled = true;
             

                SetNativeControl(webView);
            }
            // Detaching the bridge stops the old page from calling into an element that is being
            // replaced.
            if (e.OldElement != null)
            {
                
                Control.RemoveJavascriptInterface("jsBridge");
                e.OldElement.Cleanup();
            }
            if (e.NewElement != null)
            {
                // The name must match the jsBridge identifier the page script calls.
                Control.AddJavascriptInterface(new JSBridge(this), "jsBridge");
                

                string htmlSource = string.Format(HtmlSrc, Element.Locale, Element.MinDate, Element.MaxDate, Element.DisabledWeekDays,Element.DisabledDates,Element.AvailableTimeSlots);




                // With this base URL, jquery.min.js and the other relative links load from
                // assets/Content.
                Control.LoadDataWithBaseURL("file:///android_asset/Content/", htmlSource, "text/html", "UTF-8", null);
            }
        }
    }
}
