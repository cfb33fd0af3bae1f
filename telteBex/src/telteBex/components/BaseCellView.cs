/*
 * Builds a list cell from a view type: each constructor creates an instance of that type, casts it
 * to ContentView, and uses its Content as the cell's View, keeping the given delegate.
 */
using System;
using Xamarin.Forms;

namespace telteBex.components
{
    public class BaseCellView : ViewCell
    {
        public object _delegate;
        public Type _main = typeof(Label);
        /// <summary>
        /// -1 means no index was given; only the second constructor assigns it.
        /// </summary>
        private int _index = -1;
        public BaseCellView(Type view, Object del, Object data)
        {
            _main = view;
            _delegate = del;
            View = ((ContentView)Activator.CreateInstance(_main)).Content;
        }
        public BaseCellView(Type view, Object del, Object data, int index = 0)
        {
            _main = view;
            _delegate = del;
            _index = (index != 0 ? index : 0);
            View = ((ContentView)Activator.CreateInstance(_main)).Content;
        }
    }
}
