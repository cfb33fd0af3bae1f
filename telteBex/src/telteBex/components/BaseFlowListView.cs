/*
 * Wraps a DLToolkit FlowListView, which lays items out several per row, and sets it up from a
 * string-keyed parameter dictionary in buildData before placing it in a StackLayout as the view's
 * content. The public _items list holds the data. refresh builds a new FlowObservableCollection
 * from it as FlowItemsSource. addItem and the remove methods change both _items and
 * FlowItemsSource at the same index so their positions stay aligned. Each list event is passed to
 * onEvtData under its own name with sender and eventArgs, and ItemAppearing also raises
 * OnListViewFlowItemsEnd when a row near the end of the data appears. The template selector at the
 * end builds a BaseCellView for each item and column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using telteBex.theme;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

using DLToolkit.Forms.Controls;
using Plugin.Share;
using Plugin.Share.Abstractions;
using Xamarin.Forms.Shapes;

namespace telteBex.components
{
    public class BaseFlowListView : BaseView
    {
        public View _template;
        public DataTemplate _HeaderTemplate;
        public DataTemplate _FooterTemplate;
        public Type _cell;
        public Style _StyleClass;

        //!inici
        public List<object> _items = new List<object>();
        public FlowListView _listFlow = new FlowListView();
        /// <summary>
        /// Unlike the delegate constructor, this one does not call FlowListView.Init().
        /// </summary>
        public BaseFlowListView() : base(null) {
            _Name = "BaseFlowListView"; 
        }
        public BaseFlowListView(object _del) : base(_del) {
            _Name = "BaseFlowListView"; 
            FlowListView.Init();
        }

        //! buildData 
        public override void buildData(Dictionary<string, object> parameters) {
            // The defaults below are set before the parameter loop, so any matching parameter key
            // overrides them.
            baseData(parameters);     
            _listFlow.HasUnevenRows = false ;
            _listFlow.SeparatorVisibility = SeparatorVisibility.None ;
            _listFlow.SelectionMode = ListViewSelectionMode.None;
           

            /* flow parameters */
            _listFlow.FlowColumnCount  = 2;
            _listFlow.FlowColumnExpand = FlowColumnExpand.Proportional ;
            _listFlow.FlowUseAbsoluteLayoutInternally = false;
            // The command receives the tapped item itself rather than event args, so it is passed
            // straight on.
            _listFlow.FlowItemTappedCommand = new Command( (args) => { OnListViewFlowItemTapped(args); }  );
            _listFlow.FlowColumnMinWidth = 100;
            _listFlow.RowHeight  = 100;
            _listFlow.Scrolled  += OnListViewFlowScrolled;
            _listFlow.Refreshing  += OnListViewFlowRefreshing;
            _listFlow.ItemAppearing  += OnListViewFlowItemAppearing;
            _listFlow.ItemSelected  += OnListViewFlowItemSelected;
             /* fin params */

            /* parametros */
            foreach( KeyValuePair<string, object> entry in parameters) {
                // Keeps the caller's list reference rather than copying it, so later addItem,
                // removeItem and clear calls change that list too; a value that is not a
                // List<object> makes the cast throw.
                if(entry.Key == "Items"){ _items = (List<object>)entry.Value; }
                if(entry.Key == "Cell"){ _cell = (Type) entry.Value; }
                // String flags match exactly: only "Single" enables selection, only "False"
                // disables uneven rows and pull-to-refresh (any other string enables them), and
                // only "default" gives the default separator.
                if(entry.Key == "SelectionMode"){  _listFlow.SelectionMode = (string)entry.Value == "Single" ? ListViewSelectionMode.Single : ListViewSelectionMode.None; }
                if(entry.Key == "HasUnevenRows"){ _listFlow.HasUnevenRows = ((string)entry.Value == "False" ? false : true); }
                if(entry.Key == "SeparatorVisibility"){ _listFlow.SeparatorVisibility = (string)entry.Value != "default" ? SeparatorVisibility.None : SeparatorVisibility.Default; }
                if(entry.Key == "IsPullToRefreshEnabled"){ _listFlow.IsPullToRefreshEnabled = ( (string)entry.Value == "False" ? false : true); }

                // These unboxing casts need the exact type: FlowColumnCount and RowHeight take a
                // boxed int and FlowColumnMinWidth a boxed float, so a boxed double such as 100.0
                // throws InvalidCastException.
                if(entry.Key == "FlowColumnCount"){ _listFlow.FlowColumnCount = (int)entry.Value; }
                if(entry.Key == "FlowColumnMinWidth"){ _listFlow.FlowColumnMinWidth = (float)entry.Value; }
                if(entry.Key == "RowHeight"){ _listFlow.RowHeight = (int)entry.Value; }

                /*  estilo  */
                if (entry.Key == "ClassStyle") {_StyleClass = AppTheme.getKeyStyleFromString((string)entry.Value); }

                // Either key sets IsMultiple to true whatever its value.
                if(entry.Key == "IsMultiple" || entry.Key == "MultiChild"){ IsMultiple = true; }
            }
            /* fin parametros */

            buildListFlow(null, _cell).refresh();

            StackLayout con = new StackLayout();
            con.Children.Add(_listFlow);
            Content = con;
       
        }
        
        /// <summary>
        /// A null type keeps the current template and null items keep the current data; returning
        /// this lets refresh be chained.
        /// </summary>
        public BaseFlowListView buildListFlow(List<object> items = null,Type _cell = null, bool _clear = false){
            
            if(_cell != null){
                setTemplate(_cell);
            }
 
            if( items != null){
                setItems(items, _clear);                
            }

            return this;

        }

        
        //! evento select
        public void OnListViewFlowItemSelected(object sender, SelectedItemChangedEventArgs e) {
            Dictionary<string,object>  pars = new Dictionary<string, object>(){
                { "sender", sender}, {"eventArgs", e}
            };
            onEvtData("OnListViewFlowItemSelected", pars);
            
        }

        //! evento click
        public void OnListViewFlowItemTapped(object e) {
            // The command delivers only the item, so it is sent as both sender and eventArgs.
            Dictionary<string,object>  pars = new Dictionary<string, object>(){
                { "sender", e}, {"eventArgs", e}
            };
            onEvtData("OnListViewFlowItemTapped", pars);
            
        }


        //! evento scroll
        public void OnListViewFlowScrolled(object sender, ScrolledEventArgs e) {
            Dictionary<string,object>  pars = new Dictionary<string, object>(){
                { "sender", sender}, {"eventArgs", e}
            };
            onEvtData("OnListViewFlowScrolled", pars);
            
        }

        //! evento REFRESH
        public void OnListViewFlowRefreshing(object sender, EventArgs e) {
            Dictionary<string,object>  pars = new Dictionary<string, object>(){
                { "sender", sender}, {"eventArgs", e}
            };
            onEvtData("OnListViewFlowRefreshing", pars);
            
        }

        //! evento PULL 
        public void OnListViewFlowItemAppearing(object sender, ItemVisibilityEventArgs e) {
            Dictionary<string,object>  pars = new Dictionary<string, object>(){
                { "sender", sender}, {"eventArgs", e}
            };
            onEvtData("OnListViewFlowItemAppearing", pars);
            // The list's rows are groups of FlowColumnCount items: the row's last item counts.
            var item = e.Item is IList row && row.Count > 0 ? row[row.Count - 1] : e.Item;
            // IndexOf gives -1 when the item is not in _items.
            int idx = _items.IndexOf(item);

            // Fires when the appearing row's last item is among the last two of _items. With 10
            // items in 2 columns, row [8,9] gives 9 and 8 <= 9 fires, while row [6,7] gives 7 and
            // does not. With 0 or 1 items, an index of -1 also passes.
            if(_items.Count-2 <= idx){
               
                 OnListViewFlowItemsEnd(sender, e);
            }
        }

        //! evento END 
        public void OnListViewFlowItemsEnd(object sender, ItemVisibilityEventArgs e) {
            Dictionary<string,object>  pars = new Dictionary<string, object>(){
                { "sender", sender}, {"eventArgs", e}
            };
             
            onEvtData("OnListViewFlowItemsEnd", pars);
        }

        //! LINK @templates 
        public void setTemplate(Type _cell){
            if(_listFlow == null){ return; }
            // The factory runs for each cell. It creates a new _cell, which must be a ContentView
            // with a parameterless constructor, and returns only its Content, so a wrong type
            // throws when a cell is built rather than here.
            _listFlow.FlowColumnTemplate = new DataTemplate(() => {
                return ( (ContentView)Activator.CreateInstance(_cell)).Content;
            });

        }
        //!header template
        public void setHeaderTemplate(View view){
            if(_listFlow == null){ return; }
            // The factory returns this same view instance every time it runs.
            _HeaderTemplate = new DataTemplate(() => view );
            _listFlow.HeaderTemplate = _HeaderTemplate;
        }

        //!footer template
        public void setFooterTemplate(View view){
            if(_listFlow == null){ return; }
            _FooterTemplate = new DataTemplate(() => view );
            _listFlow.FooterTemplate = _FooterTemplate;
        }

        //! LINK @data
        public void setItems(List<object> items, bool _clear= false){
            if(_clear){ clear();}
            foreach (object item in items){
                _items.Add(item);                 
            }
            refresh();
        }
        //!add item
        public void addItem(object item){
           
           // FlowItemsSource is changed too, so the list shows the item without a full refresh; it
           // must already be an IList, as refresh sets it.
           _items.Add(item);
           ((IList)_listFlow.FlowItemsSource ).Add(item);
           Utils.print_r("addItem::", item.ToString());
        }
 
        //!removeItem
        public void removeItem(int index){
            // Bounds are checked against _items. The same index is valid in FlowItemsSource
            // because both are changed in step.
            if(_items.Count > index && index >= 0){
                // remove item 
                _items.RemoveAt(index);
                ((IList)_listFlow.FlowItemsSource).RemoveAt(index);
            }   
        }
        //! removeLastItem
        public void removeLastItem(){
            if(_items.Count > 0 ){
                // remove item 
                int last = _items.Count-1;
                _items.RemoveAt(last);
                ((IList)_listFlow.FlowItemsSource).RemoveAt(last);
            }   
        }

        //!refresh
        public void refresh(){
             if(_listFlow != null){ 
 
               // Assigning a new collection makes the list lay out all rows again from _items.
               _listFlow.FlowItemsSource = new FlowObservableCollection<object>(_items);
             }
        }
        //!clear
        public void clear(){
            ((IList)_listFlow.FlowItemsSource)?.Clear();
            // The old source is cleared first, which is skipped if it is null, and refresh then
            // sets a new empty collection.
            _items.Clear();

            refresh();
        }

        //!scrollTo
        public void scrollTo(int index,bool animation = true){
            if(_items.Count > index && index >= 0){
                
                // The element is read from FlowItemsSource, which keeps the order of _items, and
                // MakeVisible scrolls only as far as needed to show it.
                _listFlow.ScrollTo( ((IList)_listFlow.FlowItemsSource)[index] , ScrollToPosition.MakeVisible, animation );

            }   
        }
        

         
    }

    /// <summary>
    /// Gives each item and column a template whose factory creates a new BaseCellView from _main,
    /// _delegate, the item and its column index.
    /// </summary>
    public class CustomFlowListTemplateSelector : FlowTemplateSelector
    {
        public object _delegate;

        /// <summary>
        /// The type handed to every BaseCellView the selector creates; it defaults to BaseCellView.
        /// </summary>
        public Type _main = typeof(BaseCellView) ;
        // called to select the template for a cell
        protected override DataTemplate OnSelectTemplate(object item, int columnIndex, BindableObject container) {
            // create DataTemplate around actual instances
            return new DataTemplate(() => {
                // pass in an additional info from the selector mechanism
                return new BaseCellView(_main, _delegate, item, columnIndex ) ;
            });
        }
    }
 


}
