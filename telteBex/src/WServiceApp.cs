/*
 * Static helpers that read a parsed service response held in a JObject. The status checks look at
 * the top-level error and success tokens. The message builders join localized texts from arrays
 * under info. getResultList and getResultObj convert the result token into plain lists and
 * dictionaries through Utils. The paging getters read the first, or a chosen, entry of info.infos,
 * and the category helpers join the name values of dictionary lists into one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

public class WServiceApp
{
    public WServiceApp()
    {
    }

    public static bool isError(JObject _o)
    {
        // JObject's indexer returns C# null only for an absent key, so an error key holding JSON
        // null, 0 or false still counts as an error.
        if (_o["error"] != null)
        {
            return true;
        }
        return false;
    }

    public static bool isPermissionError(JObject _o)
    {
        if (_o["error"] != null)
        {
            // The cast accepts a number or a numeric string; a non-numeric error value, or JSON
            // null, makes it throw.
            if ((int) _o["error"] == 403)
            {
                return true;
            }
        }
        return false;
    }
    public static bool isAuthError(JObject _o)
    {
        if (_o["error"] != null)
        {
            if ((int) _o["error"] == 401)
            {
                return true;
            }
        }
        return false;
    }
    public static bool isSuccess(JObject _o)
    {
        if (_o["success"] != null)
        {
            // A JSON true fails the string test, because its string form is "True" rather than
            // "true", but it passes the bool cast. The string "true" passes the first test. A
            // string that is neither true nor false makes the bool cast throw. Success also
            // requires that no error key be present.
            if ((string) _o["success"] == "true" || (bool) _o["success"] == true)
            {
                if (_o["error"] == null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static bool isWarning(JObject _o)
    {
        if (_o["result"] != null)
        {
            // Reads result.info.warning, a different path from the top-level info.warnings that
            // warningMessage reads.
            if (_o["result"]["info"] != null)
            {
                if (_o["result"]["info"]["warning"] != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public static int errorCode(JObject _o)
    {
        if (_o["error"] != null)
        {
            // 0 is returned when the key is absent, the same as an explicit error of 0.
            return (int) _o["error"];
        }
        return 0;
    }

    //dict -> (dict + array  | info.errors)
    public static string errorMessage(JObject _o)
    {
        string _str = "";
        string _sep = "";

        if (_o["info"] != null)
        {
            if (_o["info"]["errors"] != null)
            {
                // Each element is cast to a dictionary, so every entry under info.errors must
                // convert to one.
                List<Object> _arr = Utils.jsonToArray((JArray) (_o["info"]["errors"]));
                for (int i = 0; i < _arr.Count(); i++)
                {
                    if (((Dictionary<string, Object>) _arr[i]).ContainsKey("errorInfo"))
                    {
                        var _errorInfo = (string) ((Dictionary<string, Object>) _arr[i])["errorInfo"];
                        
                        // The separator is set only after text is appended, so entries without
                        // errorInfo add nothing. Errors [{errorInfo:A},{code:5},{errorInfo:B}]
                        // give LangApp.l(A), a comma and space, then LangApp.l(B).
                        if (_errorInfo != null)
                        {
                            _str = _str + _sep + LangApp.l(_errorInfo);
                            _sep = ", ";
                        }
                    }
                }
            }
        }
        
        return _str;
    }

    public static string errorAuthMessage(JObject _o)
    {
        // Ignores the response and returns a fixed localized text; errorPermissionMessage does the
        // same.
        return LangApp.l("Auth Error");
    }

    public static string errorPermissionMessage(JObject _o)
    {
        return LangApp.l("Permission Error");
    }

    //dict -> (dict + array  | info.warnings)
    public static string warningMessage(JObject _o)
    {
        // Works like errorMessage, but takes warningText from each entry, with the same skipping
        // and comma joining.
        string _str = "";
        string _sep = "";

        if (_o["info"] != null)
        {
            if (_o["info"]["warnings"] != null)
            {
                List<Object> _arr = Utils.jsonToArray((JArray) (_o["info"]["warnings"]));
                for (int i = 0; i < _arr.Count(); i++)
                {
                    if (((Dictionary<string, Object>) _arr[i]).ContainsKey("warningText"))
                    {
                        var _warningInfo = (string) ((Dictionary<string, Object>) _arr[i])["warningText"];
                        if (_warningInfo != null)
                        {
                            _str = _str + _sep + LangApp.l(_warningInfo);
                            _sep = ", ";
                        }
                    }
                }
            }
        }
        
        return _str;
    }

    //dict -> (dict + array  | info.infos)
    public static string infoMessage(JObject _o)
    {
        // Uses the same joining rules as errorMessage but reads infoText; the paging getters below
        // read this same info.infos array.
        string _str = "";
        string _sep = "";

        if (_o["info"] != null)
        {
            if (_o["info"]["infos"] != null)
            {
                List<Object> _arr = Utils.jsonToArray((JArray) (_o["info"]["infos"]));
                for (int i = 0; i < _arr.Count(); i++)
                {
                    if (((Dictionary<string, Object>) _arr[i]).ContainsKey("infoText"))
                    {
                        var _infoText = (string) ((Dictionary<string, Object>) _arr[i])["infoText"];
                        if (_infoText != null)
                        {
                            _str = _str + _sep + LangApp.l(_infoText);
                            _sep = ", ";
                        }
                    }
                }
            }
        }
        
        return _str;
    }

    //array
    public static List<Object> getResultList(JObject _o, string _path = null)
    {

        if (_o["result"] != null)
        {
            // This is an exact JArray type test; a result that is an object, a scalar or absent
            // produces an empty list instead.
            if (_o["result"].GetType() == typeof(JArray))
            {
                List<object> result = new List<object>();

                if (_path != null && _o["result"] is JObject && ((JObject) _o["result"])[_path] != null &&
                    ((JObject) _o["result"])[_path].GetType() == typeof(JArray))
                {
                    result = Utils.jsonToArray((JArray) ((JObject) _o["result"])[_path]);
                }
                else
                {
                    result = Utils.jsonToArray((JArray) _o["result"]);
                }
                
                
                
                
                // A null conversion result also falls back to a new empty list, so callers never
                // receive null.
                if(result != null) return result;
            }
        }
        return new List<object>();
    }

    //dict
    public static Dictionary<string, Object> getResultObj(JObject _o, string _path = null)
    {
        if (_o["result"] != null)
        {
            if (_o["result"] != null)
            {
                if (_o["result"].GetType() == typeof(JObject))
                {
                    Dictionary<string, Object> result = new Dictionary<string, Object>();

                    // When _path names a value that is itself an object, only that sub-object is
                    // converted; otherwise the whole result is. For result {user:{...}, n:1},
                    // _path user returns the user dictionary, while _path n returns the whole
                    // result.
                    if (_path != null && ((JObject) _o["result"])[_path] != null &&
                        ((JObject) _o["result"])[_path].GetType() == typeof(JObject))
                    {
                        result = Utils.jsonToDictionary((JObject) ((JObject) _o["result"])[_path]);
                    }
                    else
                    {
                        result = Utils.jsonToDictionary((JObject) _o["result"]);
                    }
                    
                    if(result != null) return result;
                }
            }
            
        }
        // Returns an empty dictionary, never null, when result is absent or not an object.
        return new Dictionary<string, Object>();
    }
    
    
    public static Dictionary<string, Object> getResultObjLogin(JObject _o)
    {
        Dictionary<string, Object> result = getResultObj(_o);
        if(result != null)
        {
            // Returns the result object only when it holds both success and isLogin keys;
            // otherwise it returns null, unlike getResultObj's empty dictionary.
            if(result.ContainsKey("success") && result.ContainsKey("isLogin"))
            {
                return result;
            }
        }
        return null;
    }
    
    public static Dictionary<string, Object> getResultObjLoginAuth(JObject _o)
    {
        if(_o["info"] != null)
        {
            if(_o["info"]["loginAuth"] != null)
            {
                // The cast throws if info.loginAuth is present but not an object; an absent value
                // yields null.
                return Utils.jsonToDictionary((JObject) _o["info"]["loginAuth"]);
            }
        }
        return null;
    }

    //dict
    public static Dictionary<string, Object> getResultInfo(JObject _o)
    {
        if (_o["info"] != null)
        {
            if (_o["info"] != null)
            {
                // The whole info object is converted, so info must be a JSON object when present
                // or the cast throws.
                Dictionary<string, Object> result = Utils.jsonToDictionary((JObject) _o["info"]);
                if(result != null) return result;
            }
        }
        
        return new Dictionary<string, Object>();
    }

    //array -> dict -> info.page
    public static int getResultListPage(JObject _o, int _index = 0)
    {
        if (_o["info"] != null)
        {
            if (_o["info"]["infos"] != null)
            {
                List<Object> _arr = Utils.jsonToArray((JArray) (_o["info"]["infos"]));
                if (_arr != null)
                {
                    if (_arr.Count > 0)
                    {
                        // Only emptiness is checked, so _index must be below the length of
                        // info.infos or the indexing throws. The entry must also be a dictionary.
                        Dictionary<string, Object> _item = (Dictionary<string, Object>) (_arr[_index]);
                        if (_item.ContainsKey("page"))
                        {
                            return Utils.getInt(_item["page"].ToString());
                        }
                    }
                }
            }
        }
        // Page defaults to 1 when no page value is found, while limit and count default to 0.
        return 1;
    }

    //array -> dict -> info.limit
    public static int getResultListLimit(JObject _o, int _index = 0)
    {
        if (_o["info"] != null)
        {
            if (_o["info"]["infos"] != null)
            {
                List<Object> _arr = Utils.jsonToArray((JArray) (_o["info"]["infos"]));
                if (_arr != null)
                {
                    if (_arr.Count > 0)
                    {
                        Dictionary<string, Object> _item = (Dictionary<string, Object>) (_arr[_index]);
                        if (_item.ContainsKey("limit"))
                        {
                            return Utils.getInt(_item["limit"].ToString());
                        }
                    }
                }
            }
        }
        return 0;
    }

    //array -> dict -> info.count
    public static int getResultListCountTotal(JObject _o, int _index = 0)
    {
        if (_o["info"] != null)
        {
            if (_o["info"]["infos"] != null)
            {
                List<Object> _arr = Utils.jsonToArray((JArray) (_o["info"]["infos"]));
                if (_arr != null)
                {
                    if (_arr.Count > 0)
                    {
                        Dictionary<string, Object> _item = (Dictionary<string, Object>) (_arr[_index]);
                        if (_item.ContainsKey("count"))
                        {
                            return Utils.getInt(_item["count"].ToString());
                        }
                    }
                }
            }
        }
        return 0;
    }

    public static List<Dictionary<string, Object>> getResultListFilters(JObject _o)
    {
        return new List<Dictionary<string, Object>>();
    }

    public static List<Dictionary<string, Object>> getResultParams(JObject _o)
    {
        return new List<Dictionary<string, Object>>();
    }

    public static string getCategoriesToString(Dictionary<string, Object> _o, string _ca = "category",
        string _na = "name", string _se = ", ")
    {
        List<object> _caList;

        // A list under _ca is used as is, and a single dictionary is wrapped into a one-item list.
        // A missing key or any other type gives an empty list, and so empty text. A present key
        // whose value is null makes GetType throw.
        if(_o.ContainsKey(_ca) && _o[_ca].GetType() == typeof(List<Object>))
        {
            _caList = (List<object>)_o[_ca];
        }
        else
        {
            if(_o.ContainsKey(_ca) && _o[_ca].GetType() == typeof(Dictionary<string, object>))
            {
                _caList = new List<object>();
                _caList.Add((Dictionary<string, Object>)_o[_ca]);
            }
            else
            {
                _caList = new List<Object>();
            }

            
        }
        
        return getCatListToString(_caList, "name", " - ");
        
    }

    public static string getCatListToString(List<object> _caList, string _na = "name", string _se = " - ")
    {
        string _str = "";
        string _sep = "";

        // Entries lacking the _na key are skipped without a separator, but a null _na value still
        // adds one. [{name:A},{id:1},{name:B}] gives "A - B", and [{name:null},{name:B}] gives " -
        // B". Each element must be a dictionary.
        for (int i = 0; i < _caList.Count; i++)
        {
            if (((Dictionary<string, Object>) _caList[i]).ContainsKey(_na))
            {
                _str = _str + _sep + (((Dictionary<string, Object>) _caList[i])[_na])?.ToString();
                _sep = _se;
            }
        }

        return _str;
    }
    /// <summary>
    /// NewsModel calls this with id as _na to read a site's id.
    /// </summary>
    public static string getCatDictToString(Dictionary<string, Object> _caList, string _na = "name", string _se = ", ")
    {
        // A single dictionary becomes a one-item list, so the result is just its _na value, or ""
        // if it has none.
        return getCatListToString(new List<Object>(){_caList},_na, " - ");
    }
}
