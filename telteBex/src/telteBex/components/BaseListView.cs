/*
 * Wraps a Xamarin.Forms ListView in a BaseView and keeps a List<object> copy of the rows in _items
 * next to an ObservableCollection used as ItemsSource. buildData wires the ListView events and
 * applies string-valued options from the parameter dictionary. It then replaces ItemsSource and
 * passes the initial items through buildList, which sets the cell template and fills the rows.
 * Each ListView event and context action is forwarded through onEvtData with an event name and a
 * sender/eventArgs dictionary. The add, remove and scroll methods update or read both lists by
 * index, so _items and ItemsSource must stay aligned.
 */
using telteBex.theme;
using telteBex.views;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace telteBex.components
{
    public class BaseListView : BaseView
    {
        public View _template = null;
        public Type _cell = null;
        public DataTemplate _HeaderTemplate = null;
        public DataTemplate _FooterTemplate = null;
        public Style _StyleClass;
        public List<object> _items = new List<object>();
        public ListView _list = new ListView();

        /// <summary>
        /// setContextActions reads these flags and captions each time a cell is created, so they
        /// must be set before the first cells are built.
        /// </summary>
        public bool _action1Bool = false;
        public string _action1 = "more";
        public bool _action2Bool = false;
        public string _action2 = "delete";

        public BaseListView() : base(null)
        {
            _Name = "BaseListView";
        }

        public BaseListView(object _del) : base(_del)
        {
            _Name = "BaseListView";
        }

        public override void buildData(Dictionary<string, object> parameters)
        {
            baseData(parameters);
            _list.HasUnevenRows = true;
            _list.SeparatorVisibility = SeparatorVisibility.None;
            _list.SelectionMode = ListViewSelectionMode.None;

            // Each buildData call adds these handlers again, so a second call on one instance
            // makes every event reach onEvtData twice.
            _list.Scrolled += OnListViewScrolled;
            _list.Refreshing += OnListViewRefreshing;
            _list.ItemAppearing += OnListViewItemAppearing;
            _list.ItemSelected += OnListViewItemSelected;
            _list.ItemTapped += OnListViewItemTapped;

            // Option values are compared as exact strings: anything other than "False" turns on
            // HasUnevenRows, pull-to-refresh and the two actions, and SeparatorVisibility is
            // Default only for lowercase "default". SelectionMode is Single only for "Single".
            // Items must be a List<object> and Cell a Type.
            foreach (KeyValuePair<string, object> o in parameters)
            {
                if (o.Key == "Items")
                {
                    _items = (List<object>)o.Value;
                }
                if (o.Key == "Cell")
                {
                    _cell = (Type)o.Value;
                }
                if (o.Key == "SelectionMode")
                {
                    _list.SelectionMode = (string)o.Value == "Single" ? ListViewSelectionMode.Single : ListViewSelectionMode.None;
                }
                if (o.Key == "HasUnevenRows")
                {
                    _list.HasUnevenRows = (string)o.Value == "False" ? false : true;
                }
                if (o.Key == "SeparatorVisibility")
                {
                    _list.SeparatorVisibility = (string)o.Value != "default" ? SeparatorVisibility.None : SeparatorVisibility.Default;
                }
                if (o.Key == "IsPullToRefreshEnabled")
                {
                    _list.IsPullToRefreshEnabled = (string)o.Value == "False" ? false : true;
                }
                //Actions
                if (o.Key == "actionDelete")
                {
                    _action2Bool = (string)o.Value == "False" ? false : true;
                }
                if (o.Key == "actionMore")
                {
                    _action1Bool = (string)o.Value == "False" ? false : true;
                }
                if (o.Key == "actionTextDelete")
                {
                    _action2 = (string)o.Value;
                }
                if (o.Key == "actionTextMore")
                {
                    _action1 = (string)o.Value;
                }
                if (o.Key == "ClassStyle")
                {
                    _StyleClass = AppTheme.getKeyStyleFromString((string)o.Value);
                }
                if (o.Key == "IsMultiple" || o.Key == "MultiChild")
                {
                    IsMultiple = true;
                }
            }


            // A new ObservableCollection is required because the IList casts below assume one.
            // _items is emptied and its old contents are handed to buildList, because setItems
            // appends to _items and would otherwise add the list to itself while enumerating it.
            _list.ItemsSource = new ObservableCollection<object>();
            List<object> startItems = _items;
            _items = new List<object>();
            buildList(startItems, _cell);
            StackLayout sl = new StackLayout();
            sl.Children.Add((_list));

            Content = (sl);
        }

        /// <summary>
        /// Each step is skipped when its argument is null, so buildList() with no arguments changes
        /// nothing; _clear empties both lists before the new items are appended. Returns this so
        /// calls can be chained.
        /// </summary>
        public BaseListView buildList(List<object> items = null, Type _cell = null, bool _clear = false)
        {

            if (_cell != null)
            {
                setTemplate(_cell);
            }

            if (items != null)
            {
                setItems(items, _clear);
            }

            return this;
        }

        //ListView Events
        public void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var _dict_ = new Dictionary<string, object>() {
                { "sender", sender },
                { "eventArgs", e }
            };
            onEvtData("OnListViewItemSelected", _dict_);
        }
        public void OnListViewItemTapped(object sender, ItemTappedEventArgs e)
        {
            var _dict_ = new Dictionary<string, object>() {
                { "sender", sender },
                { "eventArgs", e }
            };
            onEvtData("OnListViewItemTapped", _dict_);
        }
        public void OnListViewScrolled(object sender, ScrolledEventArgs e)
        {
            var _dict_ = new Dictionary<string, object>() {
                { "sender", sender },
                { "eventArgs", e }
            };
            onEvtData("OnListViewScrolled", _dict_);
        }

        public void OnListViewRefreshing(object sender, EventArgs e)
        {
            var _dict_ = new Dictionary<string, object>() {
                { "sender", sender },
                { "eventArgs", e }
            };
            onEvtData("OnListViewRefreshing", _dict_);
        }

        public void OnListViewItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            var _dict_ = new Dictionary<string, object>() {
                { "sender", sender },
                { "eventArgs", e }
            };
            onEvtData("OnListViewItemAppearing", _dict_);
            // Load-more check: the item's position in _items is compared with Count - 2, so with
            // 10 items the end event fires when item 8 or 9 appears, and again each time they
            // reappear. If the item is not a BaseModel or not in _items, IndexOf gives -1, which
            // fires only when the list holds at most one item.
            BaseModel baseModel = e.Item as BaseModel;
            int checkIndex = _items.IndexOf(baseModel);
            if ((_items.Count - 2) <= checkIndex)
            {
                OnListViewItemsEnd(sender, e);
            }
        }

        public void OnListViewItemsEnd(object sender, ItemVisibilityEventArgs e)
        {
            var _dict_ = new Dictionary<string, object>() {
                { "sender", sender },
                { "eventArgs", e }
            };
            onEvtData("OnListViewItemsEnd", _dict_);
        }


        /// <summary>
        /// Appends to _items and then has refresh clear ItemsSource and re-add every row, not just
        /// the new ones.
        /// </summary>
        public void setItems(List<object> items, bool _clear = false)
        {
            if (_clear)
            {
                clear();
            }
            foreach (object item in items)
            {
                _items.Add(item);
            }

            refresh();


        }
        public void setTemplate(Type _cell)
        {
            if (_list == null)
            {
                return;
            }
            // The factory runs once per created cell, so each cell gets its own BaseCellView with
            // this list as its delegate and its own context menu items.
            _list.ItemTemplate = new DataTemplate(() =>
            {
                BaseCellView baseCellView = new BaseCellView(_cell, this, null);
                setContextActions(baseCellView);
                return baseCellView;
            });
        }
        public void setContextActions(ViewCell viewCell)
        {
            if (_action1Bool)
            {
                MenuItem menuAction1 = new MenuItem { Text = _action1 };
                // Binding "." makes the CommandParameter the cell's BindingContext, which is the
                // row's item; handlers can reach it through the MenuItem passed as sender.
                menuAction1.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                menuAction1.Clicked += OnMore;

                viewCell.ContextActions.Add(menuAction1);
            }
            if (_action2Bool)
            {
                MenuItem menuAction2 = new MenuItem { Text = _action2, IsDestructive = true };
                menuAction2.SetBinding(MenuItem.CommandParameterProperty, new Binding("."));
                menuAction2.Clicked += OnDelete;
                viewCell.ContextActions.Add(menuAction2);
            }
        }
        public void setHeaderTemplate(View view)
        {
            if (_list == null)
            {
                return;
            }
            // The factory hands back the same view instance each time it runs instead of building
            // a new one.
            _HeaderTemplate = new DataTemplate(() =>
            {
                return view;
            });
            _list.HeaderTemplate = _HeaderTemplate;
        }
        public void setFooterTemplate(View view)
        {
            if (_list == null)
            {
                return;
            }
            _FooterTemplate = new DataTemplate(() =>
            {
                return view;
            });
            _list.FooterTemplate = _FooterTemplate;
        }




        /// <summary>
        /// The two actions differ only in the event name; the bound row item is available from the
        /// MenuItem in sender.
        /// </summary>
        public void OnMore(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            var _dict_ = new Dictionary<string, object>() {
                { "sender", sender },
                { "eventArgs", e }
            };
            onEvtData("OnListViewItemOnMore", _dict_);
        }
        public void OnDelete(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            var _dict_ = new Dictionary<string, object>() {
                { "sender", sender },
                { "eventArgs", e }
            };
            onEvtData("OnListViewItemOnDelete", _dict_);
        }

        /// <summary>
        /// Adds to both lists directly, without refresh, so their indexes stay aligned; item must
        /// be non-null because ToString is called for the log line.
        /// </summary>
        public void addItem(object item)
        {
            _items.Add(item);


            ((IList)(_list.ItemsSource)).Add(item);
            Utils.print_r("addItem::",item.ToString());
        }

        /// <summary>
        /// An index outside 0..Count-1 is ignored; otherwise the same position is removed from both
        /// lists.
        /// </summary>
        public void removeItem(int index)
        {
            if (_items.Count > index && index >= 0)
            {
                _items.RemoveAt(index);


                ((IList)(_list.ItemsSource)).RemoveAt(index);
            }
        }
        /// <summary>
        /// ItemsSource is trimmed first, with the last index taken while _items still has its full
        /// count.
        /// </summary>
        public void removeLastItem()
        {
            if (_items.Count > 0)
            {
                ((IList)(_list.ItemsSource)).RemoveAt((_items.Count - 1));
                _items.RemoveAt(_items.Count - 1);
            }

        }
        /// <summary>
        /// Rebuilds ItemsSource to match _items item for item and in order, bringing the two lists
        /// back in line after bulk changes.
        /// </summary>
        public void refresh()
        {
            if (_list != null)
            {
                ((IList)(_list.ItemsSource)).Clear();
                for (int i = 0; i < _items.Count; i++)
                {
                    ((IList)(_list.ItemsSource)).Add(_items[i]);
                }
            }
        }
        /// <summary>
        /// Both lists are emptied, so the following refresh leaves ItemsSource empty.
        /// </summary>
        public void clear()
        {
            ((IList)(_list.ItemsSource)).Clear();
            _items.Clear();

            refresh();
        }
        /// <summary>
        /// The bounds check uses _items while the target row comes from ItemsSource at the same
        /// index, so it depends on the two lists matching.
        /// </summary>
        public void scrollTo(int index, bool animation = true)
        {
            if (_items.Count > index && index >= 0)
            {
                _list.ScrollTo(((IList)(_list.ItemsSource))[index], ScrollToPosition.MakeVisible, animation);
            }
        }

    }

    /// <summary>
    /// Returns a new DataTemplate for every item, each building a BaseCellView of type _main with
    /// that item and _delegate; _main defaults to Label.
    /// </summary>
    public class CustomTemplateSelector : DataTemplateSelector
    {
        public Type _main = typeof(Label);
        public object _delegate;
        protected override DataTemplate OnSelectTemplate(object item,
       BindableObject container)
        {

            return new DataTemplate(() =>
            {
                return new BaseCellView(_main, _delegate, item);
            });

        }
    }
}
