/*
 * Maps notice keys: message becomes description with a trailing space, created is copied, and the
 * data JSON string is parsed into the data dictionary through Utils.
 */
using Xamarin.Forms;

public class NoticeModel : BaseModel
{
    public NoticeModel()
    {
        opt = false;
        opt2 = true;
        opt8 = false;
        description = "";
        title = "";
        label = "";
    }

    public override object getValueForKey(string _key, object _val)
    {
        if (_key == "message")
        {
            description = Utils.convertAsciiHtml((string)_val) + " ";
            return description;
        }
        
        if (_key == "created")
        {
            created = (string)_val + "";
        }
        
        if (_key == "data")
        {
            data = Utils.jsonToDictionary(Utils.jsonData((string)_val));
            return data;
        }
        
        // Values for other keys are used without a check, so they must be non-null.
        return _val.ToString();
    }
    
    
}
