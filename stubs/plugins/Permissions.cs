// Stand-in for Plugin.Permissions (not served here). The device stand-in sets what each
// permission's status is (Device.Statuses); a permission it has not set is granted, as when the
// user allows the prompt.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Calendar, Camera, Contacts, Location, Microphone, Phone, Photos, Reminders, Sensors, Sms, Storage, Speech, LocationAlways, LocationWhenInUse, MediaLibrary }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public class PermissionsImplementation
    {
        public Dictionary<Permission, PermissionStatus> Statuses { get; } = new Dictionary<Permission, PermissionStatus>();

        public int SettingsOpened { get; private set; }

        PermissionStatus StatusOf(Permission permission) =>
            Statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Granted;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => Task.FromResult(StatusOf(permission));

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, StatusOf));

        public bool OpenAppSettings()
        {
            SettingsOpened++;
            return true;
        }
    }

    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }
}
