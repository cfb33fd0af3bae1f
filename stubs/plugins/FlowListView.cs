// Stand-in for DLToolkit.Forms.Controls.FlowListView (not served here): a ListView that shows
// FlowItemsSource in rows of FlowColumnCount columns, each cell made by FlowColumnTemplate (or a
// FlowTemplateSelector) with the item as its BindingContext; a tap on a cell runs
// FlowItemTappedCommand with the item.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public enum FlowColumnExpand { None, First, Last, Proportional, ProportionalFirst, ProportionalLast }

    public class FlowObservableCollection<T> : ObservableCollection<T>
    {
        public FlowObservableCollection() { }

        public FlowObservableCollection(IEnumerable<T> items) : base(items) { }
    }

    public abstract class FlowTemplateSelector : DataTemplateSelector
    {
        protected abstract DataTemplate OnSelectTemplate(object item, int columnIndex, BindableObject container);

        public DataTemplate SelectTemplate(object item, int columnIndex, BindableObject container) =>
            OnSelectTemplate(item, columnIndex, container);

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
            OnSelectTemplate(item, 0, container);
    }

    public class FlowListView : ListView
    {
        IEnumerable flowItemsSource;

        /// <summary>The real one registers its renderers; this one draws through ListView and needs none.</summary>
        public static void Init()
        {
        }

        public FlowListView()
        {
            ItemTemplate = new DataTemplate(() => new ViewCell { View = new Grid { ColumnSpacing = 0 } });
        }

        /// <summary>
        /// This is a plain property here, not a bindable one as in the library. Changing it does
        /// not regroup rows that are already built; BuildRows reads it only when FlowItemsSource is
        /// set or its collection changes.
        /// </summary>
        public int FlowColumnCount { get; set; } = 1;
        public double FlowColumnMinWidth { get; set; }
        public FlowColumnExpand FlowColumnExpand { get; set; }
        public bool FlowUseAbsoluteLayoutInternally { get; set; }
        public ICommand FlowItemTappedCommand { get; set; }
        public DataTemplate FlowColumnTemplate { get; set; }

        /// <summary>
        /// This is also a plain property, unlike the library's bindable FlowItemsSource, so a XAML
        /// Binding cannot target it.
        /// </summary>
        public IEnumerable FlowItemsSource
        {
            get => flowItemsSource;
            set
            {
                if (flowItemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnItemsChanged;
                flowItemsSource = value;
                if (value is INotifyCollectionChanged now) now.CollectionChanged += OnItemsChanged;
                BuildRows();
            }
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => BuildRows();

        protected override void SetupContent(Cell content, int index)
        {
            base.SetupContent(content, index);
            if (!(content is ViewCell cell) || !(cell.View is Grid grid) || !(content.BindingContext is IList row)) return;
            grid.Children.Clear();
            grid.ColumnDefinitions.Clear();
            for (int column = 0; column < FlowColumnCount; column++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                if (column >= row.Count) continue;
                var view = CellFor(row[column], column);
                grid.Children.Add(view, column, 0);
            }
        }

        View CellFor(object item, int column)
        {
            var template = FlowColumnTemplate is FlowTemplateSelector selector
                ? selector.SelectTemplate(item, column, this)
                : FlowColumnTemplate;
            var view = template?.CreateContent() as View ?? new Label { Text = item?.ToString() };
            view.BindingContext = item;
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => FlowItemTappedCommand?.Execute(item);
            view.GestureRecognizers.Add(tap);
            return view;
        }

        void BuildRows()
        {
            var items = flowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            var size = System.Math.Max(1, FlowColumnCount);
            ItemsSource = Enumerable.Range(0, (items.Count + size - 1) / size)
                .Select(r => (IList)items.Skip(r * size).Take(size).ToList())
                .ToList();
        }
    }
}
