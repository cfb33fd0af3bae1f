/*
 * Builds a menu panel: an optional image, user label and edit button stacked in a white header
 * above a BaseListView of menu entries. buildData reads the caller's parameters, then for each
 * part takes that part's default settings from getDictData, overrides one key with the caller's
 * value and builds the child component. The Delegate key decides whether the children report to
 * this view or to the delegate this view was given. The list is always built but added only when
 * Items was supplied, and each header part is built and added only when its own parameter is
 * present.
 */
using telteBex.theme;
using telteBex.views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace telteBex.components
{
    public class BaseMenuView : BaseView
    {
        public List<object> _Items;
        public Type _Cell;
        public string _Image;
        public string _LabelUser;
        public string _LabelUserEdit;
        /// <summary>
        /// The children already exist when the instance is constructed, so buildData configures
        /// these objects instead of creating new ones.
        /// </summary>
        public BaseListView menu_list = new BaseListView();
        public BaseImage menu_image = new BaseImage();
        public BaseButtonView menu_edit = new BaseButtonView();
        public BaseLabel menu_label = new BaseLabel();

        public BaseMenuView() : base(null)
        {
            _Name = "BaseMenuView";
        }

        public BaseMenuView(object _del) : base(_del)
        {
            _Name = "BaseMenuView";
        }

        /// <summary>
        /// Builds a fresh nested dictionary on each call, so callers can change what it returns
        /// without affecting later calls. A known key returns only that part's settings; a null or
        /// unknown key returns the whole map, so a caller that casts the result to one part's
        /// settings must pass a key that exists.
        /// </summary>
        public virtual Dictionary<string, object> getDictData(string _key = null)
        {
            Dictionary<string, object> data = new Dictionary<string, object>() {
                { "menu_image",new Dictionary<string, object>() {
                              { "Image", "assets/images/default.png"},
                              { "BackgroundColor", "cccccc"},
                              { "Corner", 60f },
                              { "Width", 120f },
                              { "Height", 120f },
                              { "Position", "left" },
                              { "Style", new Dictionary<string, object>() {
                                { "BackgroundColor", "cccccc" },
                                {"Margin", new Thickness(30,40,0,20)}
                              } }
                 } },

                { "menu_label",new Dictionary<string, object>() {
                                { "Text", "username"},
                                {"ClassStyle", "labelHeader" },
                                { "TextSize", 24f },
                                { "TextColor", "999999" },
                                { "TextAlign", TextAlignment.Start },
                                {"Padding", new Thickness(30,10,0,0)}
                                } },
                { "menu_edit",new Dictionary<string, object>() {
                                            { "Tag", "menu_edit"},
                                            { "Text", "edit"},
                                            { "ClassStyle", "buttonClear"},
                                            { "Width", 120f },
                                            {"Style", new Dictionary<string, object>() {
                                                { "BackgroundColor", "eeeeee" },
                                                {"Margin", new Thickness(0,0,0,20)}
                                            } }
                           } },
                { "menu_list", new Dictionary<string, object>(){
                    { "Key", "MenuList" },
                    {"Style", new Dictionary<string, object>() {
                        { "BackgroundColor", "eeeeee" },
                        { "TextColor", "999999" },
                        { "Margin", new Thickness(20,30,0,0) }
                    } }
                    }
                }
            };
            if (_key != null)
            {
                if (data.ContainsKey(_key))
                {
                    return ((Dictionary<string, object>)data[_key]);
                }
            }
            return data;

        }

        public override void buildData(Dictionary<string, object> parameters)
        {
            baseData(parameters);
            // Starts as this view; only the exact string "delegate" switches the children to this
            // view's own _delegate.
            object _new_delegate = this;
            foreach (KeyValuePair<string, object> o in parameters)
            {
                if (o.Key == "Items")
                {
                    _Items = (List<object>)o.Value;
                }
                if (o.Key == "Cell")
                {
                    _Cell = (Type)o.Value;
                }
                if (o.Key == "Image")
                {
                    _Image = (string)o.Value;
                }
                if (o.Key == "LabelUser")
                {
                    _LabelUser = (string)o.Value;
                }
                if (o.Key == "LabelUserEdit")
                {
                    _LabelUserEdit = (string)o.Value;
                }
                if (o.Key == "Delegate")
                {
                    if ((string)o.Value == "delegate")
                    {
                        _new_delegate = _delegate;
                    }
                }
            }

            //MenuList#
            Dictionary<string, object> _MenuList = getDictData("menu_list");

            // Cell is put into the list's settings before buildData, where BaseListView turns it
            // into the item template.
            if (_Cell != null)
            {
                _MenuList["Cell"] = _Cell;
            }
            menu_list.buildData(_MenuList);
            // Items are added after menu_list.buildData, so setItems appends them to the list's
            // own copy and rebuilds its rows.
            if (_Items != null)
            {
                menu_list.setItems(_Items);
            }

            menu_list.setDelegate(_new_delegate);
            // Called without arguments, buildList neither changes the template nor adds items.
            menu_list.buildList();

            //MenuImage#
            if (_Image != null)
            {
                // Each header part gets its delegate first, then its default settings with the
                // image or text replaced by the caller's value.
                menu_image.setDelegate(_new_delegate);
                Dictionary<string, object> _MenuImage = getDictData("menu_image");
                _MenuImage["Image"] = _Image;
                menu_image.buildData(_MenuImage);
            }

            //MenuLabel#
            if (_LabelUser != null)
            {
                menu_label.setDelegate(_new_delegate);
                Dictionary<string, object> _MenuLabel = getDictData("menu_label");
                _MenuLabel["Text"] = _LabelUser;
                menu_label.buildData(_MenuLabel);
            }

            //MenuEdit#
            if (_LabelUserEdit != null)
            {
                menu_edit.setDelegate(_new_delegate);
                Dictionary<string, object> _MenuEdit = getDictData("menu_edit");
                _MenuEdit["Text"] = _LabelUserEdit;
                menu_edit.buildData(_MenuEdit);
            }

            StackLayout mainContent = new StackLayout()
            {
                BackgroundColor = Utils.color("efefef"),
            };

            StackLayout topContent = new StackLayout()
            {
                BackgroundColor = Utils.color("ffffff"),
                Padding = new Thickness(20, 120, 20, 20)
            };

            // Header parts are added in fixed order, image, label, edit button, each only when its
            // parameter was supplied.
            if (_Image != null)
            {
                topContent.Children.Add(menu_image);
            }
            if (_LabelUser != null)
            {
                topContent.Children.Add(menu_label);
            }

            if (_LabelUserEdit != null)
            {
                topContent.Children.Add(menu_edit);
            }

            mainContent.Children.Add(topContent);
            if (_Items != null)
            {
                mainContent.Children.Add(menu_list);
            }
            Content = mainContent;
            // Styling runs last, once Content holds the assembled layout.
            buildStyle(_Style);


        }
        /// <summary>
        /// Both value setters are empty overrides, so setValues and setValue change nothing on this
        /// view.
        /// </summary>
        public override void setValues(Dictionary<string, object> args)
        {

        }
        public override void setValue(object val)
        {

        }
        /// <summary>
        /// Logs the click arguments through Utils.print_r and does nothing else.
        /// </summary>
        public void BaseButtonView_Click(Dictionary<string, object> args)
        {
            Utils.print_r("ButtonView_Click (BaseMenuView)", args, "");
        }

        public void menuOpen(bool open)
        {

        }

    }

}
