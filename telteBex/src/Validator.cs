/*
 * Checks one value against a rule named by its text and returns whether it passes. The length
 * rules take their limit from param through Utils.getInt, so a missing or non-numeric param gives
 * a limit of 0.
 */
using System;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;

/// <summary>
/// The field rules a form view declares, by name. An unknown rule lets the value pass.
/// </summary>
public class Validator
{
    public static bool isValid(string rule, string value, object param = null)
    {
        // Null is treated as empty text, so IsRequired fails on null while HasMinRequired with
        // limit 0 passes.
        value = value ?? "";
        switch (rule)
        {
            case "IsRequired":
                return value.Trim() != "";
            case "IsEmail":
                return Regex.IsMatch(value, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
            case "IsURL":
                return Uri.TryCreate(value, UriKind.Absolute, out Uri uri) && (uri.Scheme == "http" || uri.Scheme == "https");
            case "IsIP":
                return Regex.IsMatch(value, @"^\d{1,3}(\.\d{1,3}){3}$") && IPAddress.TryParse(value, out _);
            case "IsDate":
                return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
            case "IsMobile":
                return Regex.IsMatch(value, @"^\+?[0-9 ]{6,15}$");
            case "IsNumber":
                return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _);
            case "HasMinRequired":
                // With param "3", "ab" fails and "abc" passes.
                return value.Length >= Utils.getInt(param);
            case "HasMaxRequired":
                return value.Length <= Utils.getInt(param);
            case "HasSizeRequired":
                return value.Length == Utils.getInt(param);
        }
        return true;
    }
}
