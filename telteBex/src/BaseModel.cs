/*
 * Fills a general-purpose display model from a string-keyed dictionary by reflection, and can turn
 * it back into a dictionary. buildData walks the pairs and lets the virtual getValueForKey
 * transform each value; subclasses also set other fields there. It then writes the result through
 * the string indexer into the public property of the same name. toDict reads every public property
 * back out through that same indexer. TapCommand forwards taps to OnClicked, which raises
 * TapClickEventHandler, a plain field that reflection never sees.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;

public class BaseModel
{
    
    public Type CellType { get; set; }
    public string title { get; set; } = "";
    public string image { get; set; } = "";
    public string thumb { get; set; } = "";
    public string description { get; set; } = "";
    public string content { get; set; } = "";
    public string date { get; set; } = "";
    public string category { get; set; } = "";
    public string category2 { get; set; } = "";
    public bool opt { get; set; } = false;
    public bool opt2 { get; set; } = false;
    public bool opt3 { get; set; } = false;
    public bool opt4 { get; set; } = false;
    public bool opt5 { get; set; } = false;
    public bool opt6 { get; set; } = false;
    public bool opt7 { get; set; } = false;
    public bool opt8 { get; set; } = false;
    public string url { get; set; } = "";
    public string video { get; set; } = "";
    public string created { get; set; } = "";
    public string label { get; set; } = "";
    public string label2 { get; set; } = "";
    public string label3 { get; set; } = "";
    public string label4 { get; set; } = "";
    public string tag { get; set; } = "";
    public string id { get; set; } = "";
    public string key { get; set; } = "";
    public string icon { get; set; } = "";
    public string icon2 { get; set; } = "";
    public string icon3 { get; set; } = "";
    public string icon4 { get; set; } = "";
    public string icon5 { get; set; } = "";
    public Dictionary<string, Object> data { get; set; } = null;
    public string styleName { get; set; } = "";
    public Command TapCommand { get; set; }
    public EventHandler TapClickEventHandler;
    
    public BaseModel()
    {
        TapCommand = new Command(() => { OnClicked(); });
    }

    public void OnClicked()
    {
        TapClickEventHandler?.Invoke(this, EventArgs.Empty);
    }

    public static Object getBaseModel(Dictionary<string, object> parameters)
    {
        BaseModel o = new BaseModel();
        o.buildData(parameters);
        return o;
    }
    
    public Object buildData(Dictionary<string, object> parameters)
    {
        foreach (var item in parameters)
        {
            // The transform runs before the property check. A subclass's side effects, such as
            // setting title, therefore happen even for keys with no matching property, and the
            // value returned for those keys is dropped.
            object _val = getValueForKey(item.Key, item.Value);
            if (this[item.Key] != null ||
                this.GetType().GetProperty(item.Key) != null)
            {
                // SetValue throws when the value can't be converted to the property type, for
                // example a string aimed at a bool opt property. Such an entry is skipped and the
                // remaining pairs still load.
                try
                {
                    this[item.Key] = _val;
                }
                catch (Exception)
                {
                }
            }
        }

        return this;
    }

    public virtual Object getValueForKey(string _key, Object _val)
    {
        return _val;


    }
    
    /// <summary>
    /// Looks up the public property by name on the runtime type, so subclass properties are
    /// reachable. Unknown names read as null, and writes to them are ignored.
    /// </summary>
    public object this[string propertyName]
    {
        get
        {
            
            if (this.GetType().GetProperty(propertyName) != null)
            {
                return this.GetType().GetProperty(propertyName).GetValue(this, null);
            }
            
            return null;
        }
        set
        {
            if (this.GetType().GetProperty(propertyName) != null)
            {
                this.GetType().GetProperty(propertyName).SetValue(this, value, null);
                return;
            }
        }
    }

    public Dictionary<string, Object> toDict()
    {
        Dictionary<string, Object> _return = new Dictionary<string, object>();
        
        PropertyInfo[] _properties = this.GetType().GetProperties();
        
        
        foreach (var property in _properties)
        {
            string name = property.Name;
            // The indexer itself appears in reflection as a property named Item that needs an
            // index argument, so it is skipped.
            if (name == "Item") continue;
            
            object value = this[name];
            if(value != null)
            {
                // Values are stored as their ToString text, so a bool becomes "True" or "False".
                _return.Add(name, value.ToString());
            }
            else
            {
                _return.Add(name, null);
            }
        }
        
        return _return;
    }
}
