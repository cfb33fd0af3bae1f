/*
 * Static helpers over the Media and Permissions plugins that take a photo or pick one from the
 * library. The path-returning methods check only device capability. The Obj variants first run
 * CheckPermissions and return the whole MediaFile. Every entry point awaits
 * CrossMedia.Current.Initialize before reading any capability flag. Each one returns null when a
 * check fails, showing an alert through Utils.viewAlert only when a sender is given.
 * CheckPermissions can send the user to the app settings page, and it returns false after any such
 * alert.
 */
using System;
using Xamarin.Forms;
using System.IO;
using System.Threading.Tasks;
using System.Diagnostics;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using Plugin.Media.Abstractions;
using Plugin.Media;


public class MediaUtils{
    
    /// <summary>
    /// Only str is written; the tag argument is ignored.
    /// </summary>
    static public void log(string tag, object str)=>
            Debug.WriteLine(str);
    
    static public async Task<string> fileCamera(string name, string directory, object sender = null){
        
        await CrossMedia.Current.Initialize();
        
        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
            if(sender != null) Utils.viewAlert(sender , "No Camera", ":( No camera available.");
            return null;
        }
        // The result is null-checked because the call can return no file, in which case the method
        // returns null instead of a path.
        MediaFile file = await CrossMedia.Current.TakePhotoAsync(
            new StoreCameraMediaOptions {
                Directory = directory,
                Name      = name,
                CompressionQuality = 80
            }
        );
        return file?.Path;
    }

    #pragma warning disable CS0618, CS0067 // Type or member is obsolete
    [Obsolete]
    static public async Task<object> fileCameraObj(
       string name, string directory, 
       object sender = null, 
       StoreCameraMediaOptions _ops=null
    ){
    
        await CrossMedia.Current.Initialize();
        
        // Permission is checked before capability, so a missing camera permission returns null
        // without the "No Camera" alert.
        if(await CheckPermissions(Permission.Camera) == false) 
            return null;
        
        if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported) {
            if(sender != null) Utils.viewAlert(sender , "No Camera", ":( No camera available.");
            return null;
        }
        
        // Options passed by the caller replace all defaults, and name and directory are then
        // ignored.
        StoreCameraMediaOptions _opts = _ops==null? new StoreCameraMediaOptions() {
                    Directory = directory,
                    Name = name,
                    CompressionQuality = 80
               } : _ops;
        
        MediaFile file = await CrossMedia.Current.TakePhotoAsync(_opts);
        return file;
    }

    static public async Task<string> filePicker(
        object sender = null
    ){
        
        await CrossMedia.Current.Initialize();
        
        if( CrossMedia.Current.IsPickPhotoSupported == false){
            if(sender != null) Utils.viewAlert(sender , "Picker Photo", ":( Not available.");
            return null;
        }
        
        MediaFile file = await CrossMedia.Current.PickPhotoAsync();
        return file?.Path;
    }

    #pragma warning disable CS0618, CS0067 // Type or member is obsolete
    [Obsolete]
    static public async Task<object> filePickerObj(
        object sender = null, 
        PickMediaOptions _ops =null
    ){
        
        await CrossMedia.Current.Initialize();
        
        // Picking checks the MediaLibrary permission rather than the camera one.
        if(await CheckPermissions(Permission.MediaLibrary) == false)
            return null;
        
        if( CrossMedia.Current.IsPickPhotoSupported == false){
            if(sender != null) Utils.viewAlert(sender , "Picker Photo", ":( Not available.");
            return null;
        }
        
        // A null _ops falls back to default PickMediaOptions.
        MediaFile file = await CrossMedia.Current.PickPhotoAsync(_ops ?? new PickMediaOptions());
        return file;
    }

    #pragma warning disable CS0618, CS0067 // Type or member is obsolete
    [Obsolete]
    public static async Task<bool> CheckPermissions(
                    Permission permission, string optText = null)
    {
        // The status is only read here; any prompt happens in the request further down.
        var status = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
        bool requestPermission = false;

        // For a Denied status, iOS only offers the settings page and returns, while other
        // platforms fall through to a new request.
        if (status == PermissionStatus.Denied)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                var title = $"{permission} Permission";
                var question = $"To use the {permission} function, authorization must be activated. Go to settings and activate {permission} for the app.";
                // optText replaces the message only in this iOS branch; the alert after a failed
                // request always uses the built-in text.
                if(optText != null) question = optText; 
                var positive = "Settings";
                var negative = "Maybe later";
                var task = Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);
                // With no application or main page there is nowhere to show the alert, so the
                // permission counts as not granted.
                if (task == null)
                    return false;
                var result = await task;
                if (result)
                {
                    CrossPermissions.Current.OpenAppSettings();
                }
                // Returns false whether or not settings were opened, since a change made there is
                // not seen by this call.
                return false;
            }

            requestPermission = true;
        }

        // Any status other than Granted, such as Unknown, also triggers a request;
        // requestPermission only marks the Denied case.
        if (requestPermission || status != PermissionStatus.Granted)
        {
            var results = await CrossPermissions.Current.RequestPermissionsAsync(new [] { permission });
            //Best practice to always check that the key exists
            if (results.ContainsKey(permission) && results[permission] != PermissionStatus.Granted)
            {
                var title = $"{permission} Permission";
                var question = $"To use the {permission} function, authorization must be activated. Go to settings and activate {permission} for the app.";
                var positive = "Settings";
                var negative = "Maybe later";
                var task = Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);
                if (task == null)
                    return false;
                var result = await task;
                if (result)
                {
                    CrossPermissions.Current.OpenAppSettings();
                }
                return false;
            }
        }

        return true;
    }
}
