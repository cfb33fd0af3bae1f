/*
 * Maps a news record's keys to display fields. Category and tag lists become joined name strings,
 * site fills label2 and category2, title goes through Utils.convertAsciiHtml, and created is
 * copied into label.
 */
using Xamarin.Forms;

public class NewsModel : BaseModel
{

    public NewsModel()
    {
        opt = false;
        opt2 = true;
        opt8 = false;
    }

    public override object getValueForKey(string _key, object _val)
    {
        if (_key == "category" || _key == "tag")
        {
            if (_val == null)
            {
                return "";
            }
            
            // Only a List<object> is joined; a null, a single dictionary or any other type yields
            // empty text.
            if (_val.GetType() != typeof(System.Collections.Generic.List<object>))
            {
                return "";
            }
            
            return WServiceApp.getCatListToString((System.Collections.Generic.List<object>) _val);
        }

        if (_key == "site")
        {
            if (_val == null)
            {
                return "";
            }
            if(_val.GetType() != typeof(System.Collections.Generic.Dictionary<string, object>))
            {
                return "";
            }
            
            var _siteId = WServiceApp.getCatDictToString((System.Collections.Generic.Dictionary<string, object>) _val, "id");
            // The site dictionary must contain a name key or the lookup throws. category2 gets the
            // site id through getCatDictToString.
            label2 = ((System.Collections.Generic.Dictionary<string, object>)_val)["name"]?.ToString() ?? "";
            category2 = _siteId;
            
            return "";
        }
        else if (_key == "title")
        {
            title = Utils.convertAsciiHtml((string) _val);
            return title;
        }
        else if (_key == "url" && _val == null)
        {
            // A null url is stored as empty text rather than null.
            url = "";
            return url;
        }
        else if (_key == "created")
        {
            label = (string) _val;
        }
        return _val?.ToString();
    }
}
