/*
 * Builds a person row: name sets title with a trailing space and lastname appends to it, so name
 * must be handled first. An avatar becomes icon through Define.getThumbUrl; otherwise icon stays
 * image.png.
 */
using telteBex;
using Xamarin.Forms;

public class GameUserModel : BaseModel
{
    public string name = "";
    
    public GameUserModel()
    {
        this.icon = "image.png";
    }

    public override object getValueForKey(string _key, object _val)
    {
        if (_key == "name")
        {
            title = Utils.convertAsciiHtml((string)_val) + " ";
            return title;
        }
        
        if (_key == "lastname")
        {
            title = title + Utils.convertAsciiHtml((string)_val);
            return title;
        }

        if (_key == "avatar" && _val != null)
        {
            icon = Define.getThumbUrl(_val.ToString() , 100, 100, 70);
            return title;
        }
        
        return _val?.ToString();
    }
}
