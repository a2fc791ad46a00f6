// Stand-in for the Grial UI kit's GridOptionsView: a grid with one view per item of ItemsSource,
// made from ItemTemplate, laid out in ColumnCount columns.
using System.Collections;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    /// <summary>
    /// Any change to one of the three properties rebuilds the children, one templated view per item
    /// bound to that item, filled row by row: with 3 columns, index 4 lands at column 1, row 1.
    /// </summary>
    public class GridOptionsView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(GridOptionsView), null, propertyChanged: Rebuild);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(GridOptionsView), null, propertyChanged: Rebuild);

        public static readonly BindableProperty ColumnCountProperty =
            BindableProperty.Create(nameof(ColumnCount), typeof(double), typeof(GridOptionsView), 1d, propertyChanged: Rebuild);

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public double ColumnCount
        {
            get { return (double)GetValue(ColumnCountProperty); }
            set { SetValue(ColumnCountProperty, value); }
        }

        static void Rebuild(BindableObject bindable, object oldValue, object newValue)
        {
            var grid = (GridOptionsView)bindable;
            grid.Children.Clear();
            if (grid.ItemsSource == null || grid.ItemTemplate == null)
            {
                return;
            }

            var columns = System.Math.Max(1, (int)grid.ColumnCount);
            var index = 0;
            foreach (var item in grid.ItemsSource)
            {
                var content = grid.ItemTemplate.CreateContent();
                var view = content is ViewCell cell ? cell.View : (View)content;
                view.BindingContext = item;
                grid.Children.Add(view, index % columns, index / columns);
                index++;
            }
        }
    }
}
