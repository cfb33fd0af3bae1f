/*
 * Gets the device's current location behind a permission check. GetUserPosition first calls
 * CheckPermissions, then asks the geolocator plugin for one fix, and reports the outcome as a
 * dictionary. On success it holds lat and lng strings plus position set to true; otherwise it
 * holds a single error entry of permission or position. CheckPermissions returns true when the
 * status is or becomes granted. In its refusal paths it returns false after showing, or failing to
 * show, an alert that can open the app's settings page. Any exception in either method ends in the
 * failure result.
 */
using Plugin.Geolocator;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Plugin.Permissions;
using Xamarin.Forms;

public class Geo
{
    public static void log(string tag, object str)
    {
    }

    public static async Task<Dictionary<string, Object>> GetUserPosition()
    {
        try
        {
            string _info = "To use the Location and Bluetooth function, authorization must be activated. Go to settings and turn on localization for the app. Also check that you have activated the GPS of the device.";

            var hasPermission = await CheckPermissions(permission: Permission.Location, optText: _info);
            if (hasPermission == false)
            {
                //error
                return new Dictionary<string, object>(){{"error", "permission"}};
            }

            var locator = CrossGeolocator.Current;

            locator.DesiredAccuracy = 50;

            // A timeout or plugin failure throws and lands in the catch, so it reports the same
            // position error as a null fix.
            var position = await locator.GetPositionAsync(TimeSpan.FromSeconds(10));

            if (position != null)
            {
                log("Position Status: {0}", position.Timestamp.ToString());
                log("Position Latitude: {0}", position.Latitude.ToString());
                log("Position Longitude: {0}", position.Longitude.ToString());
            }
            else
            {
                return new Dictionary<string, object>(){{"error", "position"}};
            }



            // ToString follows the current culture, so under a comma-decimal culture 45.5 prints
            // as 45,5; the replace turns it back into 45.5.
            var lat = position.Latitude.ToString().Replace(",", ".");
            var lng = position.Longitude.ToString().Replace(",", ".");
            
            return new Dictionary<string, object>(){{"lat", lat},{"lng", lng}, {"position", true}};

            
        }
        catch (Exception)
        {
            return new Dictionary<string, object>(){{"error", "position"}};
        }
    }
    
    public static async Task<bool> CheckPermissions(Permission permission, string optText = null)
    {
        try
        {

            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);

            var requestPermission = false;

            // On iOS a denied permission is not requested again here. The user is only offered the
            // settings page, and the method returns false either way.
            if (status == PermissionStatus.Denied)
            {

                if (Device.RuntimePlatform == Device.iOS)
                {
                    var info = string.Format("To use the {0} function, authorization must be activated. Go to settings and activate {1} for the app.", permission, permission);
                    if(optText != null){
                        info = optText;
                    }
                    
                    var title= string.Format("{0} Permission", permission);
                    var ok = "Settings";
                    var cancel = "Maybe later";
                    
                    // This is null when there is no current application or main page; then no
                    // alert is shown and false is returned.
                    var alert = Application.Current?.MainPage?.DisplayAlert(title, info, ok, cancel);
                    if (alert == null)
                    {
                        //error
                        return false;
                    }

                    // DisplayAlert yields true when the Settings button is chosen. Even then false
                    // is returned, because the permission is still not granted at this point.
                    if (await alert)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return false;
                }
                requestPermission = true;
            }

            // Any status other than Granted, including Denied on non-iOS platforms, leads to a
            // fresh request.
            if (requestPermission || status != PermissionStatus.Granted)
            {
                var permissionStatus =
                    await CrossPermissions.Current.RequestPermissionsAsync(new[] {permission});
                // If the request result has no entry for this permission, neither branch returns
                // and the method falls through to true.
                if (permissionStatus.ContainsKey(permission) &&
                    permissionStatus[permission] != PermissionStatus.Granted)
                {
                    var info = string.Format(
                        "To use the {0} function, authorization must be activated. Go to settings and activate {1} for the app.",
                        permission, permission);
                    var title = string.Format("{0} Permission", permission);
                    var ok = "Settings";
                    var cancel = "Maybe later";
                    
                    var alert = Application.Current?.MainPage?.DisplayAlert(title, info, ok, cancel);
                    if (alert == null)
                    {
                        //error
                        return false;
                    }
                    
                    if (await alert)
                    {
                        CrossPermissions.Current.OpenAppSettings();
                    }
                    return false;
                }
            }

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
