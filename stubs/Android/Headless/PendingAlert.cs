// Stands in for an Android alert dialog or action-sheet dialog opened by DisplayAlert /
// DisplayActionSheet: it waits until the user presses one of its buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android.Headless
{
    public sealed class PendingAlert
    {
        readonly Action<string> answer;

        internal PendingAlert(AlertArguments alert)
        {
            IsActionSheet = false;
            Title = alert.Title;
            Message = alert.Message;
            Accept = alert.Accept;
            Cancel = alert.Cancel;
            Buttons = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToList();
            answer = button => alert.SetResult(button == alert.Accept);
        }

        internal PendingAlert(ActionSheetArguments sheet)
        {
            IsActionSheet = true;
            Title = sheet.Title;
            Cancel = sheet.Cancel;
            Buttons = new[] { sheet.Destruction }.Concat(sheet.Buttons).Append(sheet.Cancel).Where(b => b != null).ToList();
            answer = sheet.SetResult;
        }

        public bool IsActionSheet { get; }

        public string Title { get; }

        public string Message { get; }

        /// <summary>The alert's accept button text, or null.</summary>
        public string Accept { get; }

        /// <summary>The cancel button text, or null (an action sheet may have none).</summary>
        public string Cancel { get; }

        /// <summary>All buttons in the order the dialog shows them.</summary>
        public IReadOnlyList<string> Buttons { get; }

        internal event Action<PendingAlert> Answered;

        /// <summary>Presses the button with this text (on the main thread) and closes the dialog.</summary>
        public void Press(string button)
        {
            if (!Buttons.Contains(button))
            {
                throw new ArgumentException("The dialog has no button \"" + button + "\".");
            }
            MainLoop.Main.Invoke(() =>
            {
                Answered?.Invoke(this);
                answer(button);
            });
        }
    }
}
