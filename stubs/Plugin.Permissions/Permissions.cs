// Stand-in for Plugin.Permissions: the phone's permission prompt.
// Here every permission starts Unknown; a request "shows the prompt" and the user allows it, so it
// becomes Granted and stays so for the rest of the run (kept in memory). RequestedPermissions
// records each permission that was requested, in order.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Contacts
    }

    public enum PermissionStatus
    {
        Unknown,
        Granted
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        private readonly object gate = new object();
        private readonly Dictionary<Permission, PermissionStatus> statuses = new Dictionary<Permission, PermissionStatus>();
        private readonly List<Permission> requested = new List<Permission>();

        /// <summary>Every permission passed to RequestPermissionsAsync, in the order asked.</summary>
        public IReadOnlyList<Permission> RequestedPermissions
        {
            get { lock (gate) return requested.ToArray(); }
        }

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (gate)
            {
                return Task.FromResult(statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);
            }
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            lock (gate)
            {
                var results = new Dictionary<Permission, PermissionStatus>();
                foreach (var permission in permissions)
                {
                    requested.Add(permission);
                    statuses[permission] = PermissionStatus.Granted;
                    results[permission] = PermissionStatus.Granted;
                }
                return Task.FromResult(results);
            }
        }
    }
}
