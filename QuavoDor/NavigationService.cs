using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuavoDor
{
    public static class NavigationService
    {
        /// <summary>
        /// Runs the action on the UI thread; the task ends when the action has run.
        /// </summary>
        public static Task BeginInvokeOnMainThreadAsync(Action action)
        {
            return Device.InvokeOnMainThreadAsync(action);
        }
    }
}
