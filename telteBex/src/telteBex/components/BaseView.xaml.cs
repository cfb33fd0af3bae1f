/*
 * Base class for the app's components. It stores each component's identity (id, tag, key, name,
 * group, index), its style and its delegate, and delivers events by reflection. onEvt builds a
 * method name from _Name and the event, calls that method on the delegate, and then, unless
 * propagation is stopped, calls the delegate's onEvtInvoke, which forwards the event one level
 * further up. onEvtData sends an already built dictionary the same way. buildData runs baseData,
 * then buildStyle and baseStyle, which together set the identity fields and apply style keys to
 * Content.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using telteBex;
using Plugin.Settings.Abstractions;
using Plugin.Settings;
using System.Resources;
using DLToolkit.Forms.Controls;

namespace telteBex.components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BaseView : ContentView
    {

        /// <summary>
        /// Maps an event name to an explicit delegate method name. An entry here replaces the
        /// default &lt;_Name&gt;_&lt;event&gt; name in all three dispatch methods.
        /// </summary>
        public Dictionary<string, string> _evts = new Dictionary<string, string>();
        public Dictionary<string, object> _childrens = new Dictionary<string, object>();
        public ContentPage ContentPageDelegate;
        public Application appDelegate;
        public bool IsMultiple = false;

        public int _Id = 0;
        public int _Index = 0;

        /// <summary>
        /// Object whose public methods receive this view's events. While it is null, every dispatch
        /// returns null without doing anything.
        /// </summary>
        public object _delegate = null;

        /// <summary>
        /// These defaults are sent in every onEvt args dictionary unless baseData replaces them.
        /// </summary>
        public string _Tag = "Tag";
        public string _Key = "Key";


        /// <summary>
        /// Prefix for the method names this view looks up on its delegate. Subclasses set it so
        /// their handlers have distinct names.
        /// </summary>
        public string _Name = "Base";
        public string _Group = "Base";

        /// <summary>
        /// Replaced as a whole by the "Style" key in baseData, then applied through buildStyle.
        /// </summary>
        public Dictionary<string, object> _Style = new Dictionary<string, object>();
        public Rectangle _Rectangle = new Rectangle(1, 0.5, 25, 100);
        public List<AbsoluteLayoutFlags> _AbsoluteLayoutFlags = new List<AbsoluteLayoutFlags>() { AbsoluteLayoutFlags.All };

        /// <summary>
        /// When true, onEvt and onEvtInvoke stop after their first delivery and do not forward the
        /// event further up.
        /// </summary>
        public bool _stopPropagation = false;

        public BaseView(object del = null)
        {
            _delegate = del;
        }

        public void setDelegate(object _del)
        {
            _delegate = _del;
        }

        public void setGroup(string _gro)
        {
            _Group = _gro;
        }

        public void stopPropagation(bool _stop)
        {
            _stopPropagation = _stop;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the same event is registered twice.
        /// </summary>
        public void addCallback(string _evt, string _callback)
        {
            _evts.Add(_evt, _callback);
        }

        /// <summary>
        /// Delivers a control event to the delegate. A method that throws is logged, and its result
        /// stays null. Propagation to the delegate's onEvtInvoke still happens if the handler
        /// threw, but it does not happen if no handler exists; in that case only an error is
        /// logged.
        /// </summary>
        public virtual object onEvt(string _evtna, object sender, EventArgs args)
        {
            if (this._delegate != null)
            {
                // Example: a view with _Name "BaseButtonView" raising "Click" looks for
                // BaseButtonView_Click, unless _evts maps "Click" to another name.
                String _evtnaMethod = this._Name + "_" + _evtna;

                if (this._evts.ContainsKey(_evtna))
                {
                    _evtnaMethod = this._evts[_evtna];
                }

                // Type.GetMethod only finds public methods, so delegate handlers must be public
                // and take one Dictionary<string, object>.
                System.Reflection.MethodInfo method = this._delegate.GetType().GetMethod(_evtnaMethod);

                // "eventName" stores the resolved method name, not the short event name;
                // onEvtInvoke builds on that value higher up.
                Dictionary<string, object> _args = new Dictionary<string, object>()
                {
                    { "id", this._Id },
                    { "tag", this._Tag } ,
                    { "key", this._Key },
                    { "name", this._Name } ,
                    { "index", this._Index } ,
                    { "sender", sender },
                    { "eventName", _evtnaMethod },
                    { "eventArgs", args },
                };


                if (method != null)
                {
                    object result = null;
                    try
                    {
                        result = method.Invoke(this._delegate, new Dictionary<string, object>[] { _args });
                    }
                    catch (Exception e)
                    {
                        Utils.log("ERROR: [" + this._delegate + "] onEvt", _evtnaMethod + " Exception - tag " + e);
                    }
                    
                    // Forwarding goes through a method named onEvtInvoke, if the delegate has one.
                    // That is the case when the delegate is a BaseView.
                    if (!this._stopPropagation)
                    {
                        // Shallow copy, so entries the first handler added to _args are copied
                        // too, but mutations after this point don't reach _args.
                        Dictionary<string, object> _argsIn = new Dictionary<string, object>(_args);
                        try
                        {
                            System.Reflection.MethodInfo method1 = this._delegate.GetType().GetMethod("onEvtInvoke");
                            if (method1 != null)
                            {
                                method1.Invoke(this._delegate, new Dictionary<string, object>[] { _argsIn });
                            }
                        }
                        catch (Exception e)
                        {
                            Utils.log("ERROR: [" + this._delegate + "] onEvtInvoke", _evtnaMethod + " Exception - tag " + e);
                        }
                        
                    }

                    // Returns the handler's value, or null if it threw.
                    return result;
                    
                }
                Utils.log("ERROR: [" + this._delegate + "] onEvt", _evtnaMethod + " method doesn't exists - tag " + this._Tag);
                
            }

            return null;
        }

        /// <summary>
        /// Runs on the delegate of the view that raised the event. The subclass hook runs first,
        /// whether or not the event is then forwarded.
        /// </summary>
        public object onEvtInvoke(Dictionary<string, object> args)
        {
            onEvtInvokeVirtual(args);

            if (this._delegate != null && this._stopPropagation == false)
            {
                
                
                // Example: a child "ButtonView" raises Click, giving eventName "ButtonView_Click".
                // A BaseFormView receiving it then looks for BaseFormView_ButtonView_Click on its
                // own delegate. Exceptions here aren't caught locally; they surface in the calling
                // onEvt's try/catch.
                String _evtnaMethod = this._Name + "_" + (string)args["eventName"];
                if (this._evts.ContainsKey((string)args["eventName"]))
                {
                    _evtnaMethod = this._evts[(string)args["eventName"]];
                }

                System.Reflection.MethodInfo method = this._delegate.GetType().GetMethod(_evtnaMethod);
                if (method != null)
                {
                    return method.Invoke(this._delegate, new Dictionary<string, object>[] { args });
                }

            }

            return null;
        }


        /// <summary>
        /// Forwards a dictionary built by the caller, unchanged, to &lt;_Name&gt;_&lt;event&gt; on
        /// the delegate. It never calls onEvtInvoke, and exceptions from the handler are not
        /// caught.
        /// </summary>
        public object onEvtData(string _evtna, Dictionary<string, object> args)
        {
            // The hook runs even when there is no delegate.
            onEvtDataVirtual(args);

            if (this._delegate != null)
            {
                String _evtnaMethod = this._Name + "_" + _evtna;
                if (this._evts.ContainsKey(_evtna))
                {
                    _evtnaMethod = this._evts[_evtna];
                }

                System.Reflection.MethodInfo method = this._delegate.GetType().GetMethod(_evtnaMethod);
                if (method != null)
                {
                    return method.Invoke(this._delegate, new Dictionary<string, object>[] { args });
                }

            }

            return null;
        }

        /// <summary>
        /// Subclass hooks that observe events passing through. The default returns null, and the
        /// dispatchers ignore the hook's return value.
        /// </summary>
        public virtual object onEvtInvokeVirtual(Dictionary<string, object> args)
        {
            return null;
        }

        public virtual object onEvtDataVirtual(Dictionary<string, object> args)
        {
            return null;  
        }


        /// <summary>
        /// Adapters with the sender and EventArgs signature, suitable for wiring to Xamarin.Forms
        /// control events. Each passes a fixed event name to onEvt.
        /// </summary>
        public void onLabelClick(object sender, EventArgs args)
        {
            onEvt("LabelClick", sender, args);
        }

        public void onClick(object sender, EventArgs args)
        {
            onEvt("Click", sender, args);
        }

        public void onTextChanged(object sender, EventArgs args)
        {
            onEvt("TextChanged", sender, args);
        }

        public void onFocused(object sender, EventArgs args)
        {
            onEvt("Focused", sender, args);
        }

        public void onUnfocused(object sender, EventArgs args)
        {
            onEvt("Unfocused", sender, args);
        }

        public void onCompleted(object sender, EventArgs args)
        {
            onEvt("Completed", sender, args);
        }

        public void onChecked(object sender, EventArgs args)
        {
            onEvt("Checked", sender, args);
        }

        /// <summary>
        /// Styles are applied to Content, not to this view, so nothing is applied while Content is
        /// null. The background is reset to transparent first, so a style without BackgroundColor
        /// leaves it transparent.
        /// </summary>
        public virtual void baseStyle(Dictionary<string, object> parameters)
        {
            if (this.Content != null)
            {
                this.Content.BackgroundColor = Color.Transparent;
            }

            foreach (var par in parameters)
            {
                // A key is only considered if the runtime type has a public property with that
                // name. ContentView has BackgroundColor, Margin, Height and Width, so these four
                // pass this check.
                if (getProperty(par.Key) != null)
                {
                    if (par.Key == "BackgroundColor" && this.Content != null)
                    {
                        this.Content.BackgroundColor = Utils.color((string)par.Value);
                    }

                    if (par.Key == "Margin" && this.Content != null)
                    {
                        // Margin must be a Thickness and Height/Width a boxed double. A boxed
                        // float or int throws InvalidCastException here.
                        this.Content.Margin = (Thickness)par.Value;
                    }

                    if (par.Key == "Height" && this.Content != null)
                    {
                        this.Content.HeightRequest = (double)par.Value;
                    }

                    if (par.Key == "Width" && this.Content != null)
                    {
                        this.Content.WidthRequest = (double)par.Value;
                    }



                }
            }
        }

        public virtual void buildStyle(Dictionary<string, object> parameters)
        {
            baseStyle(parameters);
        }

        /// <summary>
        /// Unknown keys are skipped. Each known key is cast directly, so "Id" and "Index" must be
        /// boxed ints and "Tag", "Key", "Name" and "Group" must be strings.
        /// </summary>
        public virtual void baseData(Dictionary<string, object> parameters)
        {
            foreach (var par in parameters)
            {

                if (par.Key == "Id")
                {
                    this._Id = (int)par.Value;
                }
                if (par.Key == "Tag")
                {
                    this._Tag = (string)par.Value;
                }
                if (par.Key == "Key")
                {
                    this._Key = (string)par.Value;
                }
                if (par.Key == "Index")
                {
                    this._Index = (int)par.Value;
                }
                if (par.Key == "Name")
                {
                    this._Name = (string)par.Value;
                }
                if (par.Key == "Group")
                {
                    this._Group = (string)par.Value;
                }
                if (par.Key == "Style")
                {
                    this._Style = (Dictionary<string, object>)par.Value;
                }
                if (par.Key == "AbsoluteLayoutRectangle")
                {
                    this._Rectangle = (Rectangle)par.Value;
                }
                if (par.Key == "AbsoluteLayoutFlags")
                {
                    this._AbsoluteLayoutFlags = (List<AbsoluteLayoutFlags>)par.Value;
                }
            }

            // Runs even when no "Style" key was given, using whatever _Style currently holds
            // (empty by default).
            buildStyle(this._Style);
        }

       

        /// <summary>
        /// Entry point for subclasses. Overrides usually call this first and then build their
        /// Content.
        /// </summary>
        public virtual void buildData(Dictionary<string, object> parameters)
        {
            
            baseData(parameters);
        }

        public virtual void setValues(Dictionary<string, object> args)
        {
           
        }

        public virtual void setValue(object val)
        {

        }

        /// <summary>
        /// Show and Hide change Content's visibility, not this view's, and do nothing while Content
        /// is null.
        /// </summary>
        public void Show()
        {
            if (this.Content != null)
            {
                this.Content.IsVisible = true;
            }
        }

        public void Hide()
        {
            if (this.Content != null)
            {
                this.Content.IsVisible = false;
            }
        }

      

        /// <summary>
        /// Public instance properties of the runtime type, including inherited ones; returns null
        /// when no property has that name.
        /// </summary>
        public PropertyInfo getProperty(string name)
        {
            return (this.GetType().GetProperty(name));
        }

        /// <summary>
        /// Names that match no property are ignored. SetValue throws if the property has no public
        /// setter (for example Height) or if the value has the wrong type.
        /// </summary>
        public void setPropertyValue(string name, object value)
        {
            PropertyInfo _prop = getProperty(name);
            if (_prop != null)
            {
                _prop.SetValue(this, value);
            }

        }

        /// <summary>
        /// Returns null both for a missing property and for a property whose value is null.
        /// </summary>
        public object getPropertyValue(string name)
        {
            PropertyInfo _prop = getProperty(name);
            if (_prop != null)
            {
                return _prop.GetValue(this);
            }
            return null;
        }

    }
}
