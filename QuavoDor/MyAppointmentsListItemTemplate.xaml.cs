/*
 * Code-behind for a content view whose layout comes from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuavoDor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAppointmentsListItemTemplate : ContentView
    {
        public MyAppointmentsListItemTemplate()
        {
            // Builds the child elements declared in XAML; without it the view stays empty.
            InitializeComponent();
        }
    }
}
