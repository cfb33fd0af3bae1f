using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings;
using Plugin.Share;
using Plugin.Share.Abstractions;
using telteBex;
using Xamarin.Forms;

/// <summary>
/// App-wide helpers: logging, JSON shapes, alerts, data kept on the device and small string rules.
/// </summary>
public static class Utils
{
    static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings { DateParseHandling = DateParseHandling.None };

    public static void log(string tag, object value = null)
    {
        Debug.WriteLine(tag + " " + value);
    }

    /// <summary>
    /// Logs a value readably: dictionaries and lists entry by entry, anything else as its text.
    /// </summary>
    public static void print_r(string tag, object value, string sep = "")
    {
        log(tag + sep, dump(value, 0));
    }

    static string dump(object value, int depth)
    {
        switch (value)
        {
            case null:
                return "null";
            case string text:
                return text;
            case System.Collections.IDictionary dict when depth < 4:
                return "{" + string.Join(", ", dict.Keys.Cast<object>().Select(k => k + ": " + dump(dict[k], depth + 1))) + "}";
            case System.Collections.IEnumerable list when depth < 4:
                return "[" + string.Join(", ", list.Cast<object>().Select(v => dump(v, depth + 1))) + "]";
            default:
                return value.ToString();
        }
    }

    /// <summary>
    /// Parses a JSON object, leniently (single quotes and bare keys pass); anything else gives null.
    /// </summary>
    public static JObject jsonData(string json)
    {
        try
        {
            return JsonConvert.DeserializeObject<JToken>(json ?? "", jsonSettings) as JObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Objects become dictionaries, arrays lists, null stays null and any other value its string.
    /// </summary>
    public static Dictionary<string, object> jsonToDictionary(JObject obj)
    {
        if (obj == null) return null;
        return obj.Properties().ToDictionary(p => p.Name, p => jsonToObject(p.Value));
    }

    public static List<object> jsonToArray(JArray array)
    {
        if (array == null) return null;
        return array.Select(jsonToObject).ToList();
    }

    static object jsonToObject(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object: return jsonToDictionary((JObject)token);
            case JTokenType.Array: return jsonToArray((JArray)token);
            case JTokenType.Null: return null;
            default: return ((JValue)token).ToString(CultureInfo.InvariantCulture);
        }
    }

    public static string dictionaryToJsonString(Dictionary<string, object> dict)
    {
        return JsonConvert.SerializeObject(dict);
    }

    /// <summary>
    /// Hex colour with or without '#', or "transparent".
    /// </summary>
    public static Color color(string hex)
    {
        if (hex == null || hex.ToLowerInvariant() == "transparent") return Color.Transparent;
        return Color.FromHex(hex);
    }

    /// <summary>
    /// Shows an alert on the given page, or on the main page when it is not a page.
    /// </summary>
    public static void viewAlert(object page, string title, string message)
    {
        var target = page as Page ?? Application.Current?.MainPage;
        target?.DisplayAlert(title, message, "OK");
    }

    /// <summary>
    /// Fills the placeholder {{key}} of an HTML page.
    /// </summary>
    public static string replace(string key, string value, string html)
    {
        return html.Replace("{{" + key + "}}", value ?? "");
    }

    public static int getInt(object value)
    {
        return int.TryParse(value?.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n) ? n : 0;
    }

    public static string getStr(object value)
    {
        return value?.ToString() ?? "";
    }

    /// <summary>
    /// Escapes a value for use inside a JSON string literal.
    /// </summary>
    public static string sJson(object value)
    {
        var quoted = JsonConvert.ToString(value?.ToString() ?? "");
        return quoted.Substring(1, quoted.Length - 2);
    }

    public static bool isEmpty(object value)
    {
        return value == null || value.ToString().Trim() == "";
    }

    /// <summary>
    /// The stored string, or with isJson the stored JSON object as a dictionary; null when absent.
    /// </summary>
    public static object loadData(string key, bool isJson = false)
    {
        var value = CrossSettings.Current.GetValueOrDefault(key, null);
        if (value == null || !isJson) return value;
        return jsonToDictionary(jsonData(value));
    }

    /// <summary>
    /// Strings are kept as they are, other values as JSON.
    /// </summary>
    public static bool saveData(string key, object value)
    {
        return CrossSettings.Current.AddOrUpdateValue(key, value as string ?? JsonConvert.SerializeObject(value));
    }

    /// <summary>
    /// True when there was something to remove.
    /// </summary>
    public static bool removeData(string key)
    {
        var existed = CrossSettings.Current.Contains(key);
        CrossSettings.Current.Remove(key);
        return existed;
    }

    static List<string> favoriteIds(string name)
    {
        var ids = CrossSettings.Current.GetValueOrDefault(name, null);
        return ids == null ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(ids);
    }

    /// <summary>
    /// A favourite is kept as "name_id" = value; "name" lists the ids in the order added.
    /// </summary>
    public static bool addToFavorites(string name, string id, string value)
    {
        var ids = favoriteIds(name);
        if (!ids.Contains(id)) ids.Add(id);
        return saveData(name, ids) && saveData(name + "_" + id, value);
    }

    public static bool removeToFavorites(string name, string id)
    {
        var ids = favoriteIds(name);
        var found = ids.Remove(id);
        saveData(name, ids);
        return removeData(name + "_" + id) || found;
    }

    /// <summary>
    /// The favourites of a list as a JSON array of {id, value}.
    /// </summary>
    public static string getFavorites(string name)
    {
        return JsonConvert.SerializeObject(favoriteIds(name).Select(id => new Dictionary<string, object>()
        {
            { "id", id },
            { "value", loadData(name + "_" + id) }
        }));
    }

    public static string convertAsciiHtml(string html)
    {
        return WebUtility.HtmlDecode(html ?? "");
    }

    /// <summary>
    /// Drops line and paragraph breaks, so a reply can be passed whole into a script call.
    /// </summary>
    public static string getEOP(string data)
    {
        return Regex.Replace(data ?? "", "[\r\n\u2028\u2029]", "");
    }

    public static string stringByDecodingURLFormat(string text)
    {
        return Uri.UnescapeDataString((text ?? "").Replace("+", " "));
    }

    /// <summary>
    /// 8 to 21 characters with an upper case letter, a lower case letter, a digit and a special character.
    /// </summary>
    public static bool checkPasswordFormat(string password)
    {
        return Regex.IsMatch(password ?? "", @"^(?=.*[a-z])(?=.*[A-Z])(?=.*\d)(?=.*[^a-zA-Z\d\s]).{8,21}$");
    }

    public static bool getProperty(object obj, string name)
    {
        return obj != null && obj.GetType().GetProperty(name) != null;
    }

    /// <summary>
    /// A type of this app by its full name, or null.
    /// </summary>
    public static Type GetType(string name)
    {
        return typeof(Utils).GetTypeInfo().Assembly.GetType(name);
    }

    /// <summary>
    /// The entries of second overlaid by those of first.
    /// </summary>
    public static Dictionary<string, object> MergeDictionary(Dictionary<string, object> first, Dictionary<string, object> second)
    {
        var merged = new Dictionary<string, object>(second);
        foreach (var entry in first)
        {
            merged[entry.Key] = entry.Value;
        }
        return merged;
    }

    public static void setVisibility(View view, bool visible)
    {
        view.IsVisible = visible;
    }

    public static void share(string text, string title, string url)
    {
        CrossShare.Current.Share(new ShareMessage { Text = text, Title = title, Url = url });
    }

    public static string fileNameFromPath(string path)
    {
        return Path.GetFileName(path);
    }

    /// <summary>
    /// The device language: "iso2" gives its two-letter code, anything else its full name.
    /// </summary>
    public static string lang(string format)
    {
        var culture = CultureInfo.CurrentUICulture;
        return format == "iso2" ? culture.TwoLetterISOLanguageName : culture.Name;
    }

    /// <summary>
    /// Lets a dictionary entry be taken apart as (key, value).
    /// </summary>
    public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> pair, out TKey key, out TValue value)
    {
        key = pair.Key;
        value = pair.Value;
    }

    public static void setLightStatusBar()
    {
        DependencyService.Get<IStatusBarStyleManager>()?.SetLightTheme();
    }

    public static void setDarkStatusBar()
    {
        DependencyService.Get<IStatusBarStyleManager>()?.SetDarkTheme();
    }
}
