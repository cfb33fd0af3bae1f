/*
 * Turns a record's keys into display fields while buildData runs. The override writes title,
 * label, date, the avatar icons and the opt flags as side effects, because roomitem, publication
 * and applydate have no property of their own. The constructor sets placeholder icons and cleared
 * flags.
 */
using telteBex;
using Xamarin.Forms;

public class GameModel : BaseModel
{
    /// <summary>
    /// These are plain fields, so buildData never assigns them by key and toDict leaves them out.
    /// roomitemsCount keeps its starting value of 1 until a non-null roomitem list arrives.
    /// </summary>
    public System.Collections.Generic.List<object> roomitems = new System.Collections.Generic.List<object>();
    public int roomitemsCount = 1;

    public GameModel()
    {
        opt = false;
        opt2 = false;
        opt3 = false;
        opt4 = false;
        opt5 = false;
        icon = "image.png";
        icon2 = "image.png";
        icon3 = "image.png";
        icon4 = "image.png";
        icon5 = "image.png";
        label = "";
        label2 = "";
    }

    public override object getValueForKey(string _key, object _val)
    {
        if (_key == "name")
        {
            title = Utils.convertAsciiHtml((string)_val);
            return title;
        }
        if (_key == "created")
        {
            label = (string)_val;
        }
        
        if (_key == "publication")
        {
            // Appends to whatever title holds at that moment, so the name is included only if the
            // name key was handled earlier in the dictionary's enumeration.
            title = title + " (" + (string)_val + ") ";
        }
        if (_key == "roomitem")
        {
            // Each of the first four entries must be a dictionary whose user entry is a dictionary
            // with an avatar key. Otherwise a cast or lookup throws, and because this runs outside
            // buildData's try block, the exception ends loading.
            roomitems = (System.Collections.Generic.List<object>)_val;
            
            if (roomitems != null)
            {

                roomitemsCount = roomitems.Count;
                if (roomitemsCount > 0)
                {
                    var av = ((System.Collections.Generic.Dictionary<string, object>)((System.Collections.Generic.Dictionary<string, object>)roomitems[0])["user"])["avatar"]?.ToString();
                    // An empty or missing avatar keeps the placeholder image; any other avatar
                    // goes through Define.getThumbUrl with fixed arguments.
                    icon = av != null && av != "" ? Define.getThumbUrl(av, 100, 100, 70): "image.png"; 
                    opt = true;
                }
                
                if (roomitemsCount > 1)
                {
                    var av = ((System.Collections.Generic.Dictionary<string, object>)((System.Collections.Generic.Dictionary<string, object>)roomitems[1])["user"])["avatar"]?.ToString();
                    icon2 = av != null && av != "" ? Define.getThumbUrl(av , 100, 100, 70): "image.png"; 
                    opt2 = true;
                }
                
                if (roomitemsCount > 2)
                {
                    var av = ((System.Collections.Generic.Dictionary<string, object>)((System.Collections.Generic.Dictionary<string, object>)roomitems[2])["user"])["avatar"]?.ToString();
                    icon3 = av != null && av != "" ? Define.getThumbUrl(av , 100, 100, 70): "image.png";
                    opt3 = true;
                }
                
                if (roomitemsCount > 3)
                {
                    var av = ((System.Collections.Generic.Dictionary<string, object>)((System.Collections.Generic.Dictionary<string, object>)roomitems[3])["user"])["avatar"]?.ToString();
                    icon4 = av != null && av != "" ? Define.getThumbUrl(av , 100, 100, 70): "image.png";
                    opt4 = true;
                }
                
                if (roomitemsCount > 4)
                {
                    opt5 = true;
                    // Counts the members beyond the four shown. With 6 room items, icon to icon4
                    // and opt to opt5 are set, and label2 reads +2.
                    label2 = "+" + (roomitemsCount - 4).ToString();
                }
            }
        }
        
        if (_key == "applydate")
        {
            date = "Attiva da: " + (string)_val;
        }
        
        return _val?.ToString();
    }
}
