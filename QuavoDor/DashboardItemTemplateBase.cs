using System;
using Xamarin.Forms;

namespace QuavoDor
{
    /// <summary>
    /// Base of the dashboard tiles: a tap opens a new page of the tile's DashboardItem.PageType.
    /// </summary>
    public class DashboardItemTemplateBase : ContentView
    {
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DashboardItemTemplateBase), Color.Default);

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        protected async void OnBtnDashboardItemTapped(object sender, EventArgs e)
        {
            var item = (DashboardItem)BindingContext;
            await Navigation.PushAsync((Page)Activator.CreateInstance(item.PageType));
        }
    }
}
