// Stand-in for Plugin.Permissions: the phone's permission prompt.
// Here every permission starts Unknown; a request "shows the prompt" and the user gives Answer
// (allows it unless a test's own call says otherwise), which stays for the rest of the run (kept in
// memory) until Answer changes, as in the phone's settings. RequestedPermissions records each
// permission that was requested, in order.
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
        Denied,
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
        private PermissionStatus answer = PermissionStatus.Granted;

        /// <summary>What the user answers to the prompt; setting it forgets the earlier answers.</summary>
        public PermissionStatus Answer
        {
            get { lock (gate) return answer; }
            set { lock (gate) { answer = value; statuses.Clear(); } }
        }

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
                    statuses[permission] = answer;
                    results[permission] = answer;
                }
                return Task.FromResult(results);
            }
        }
    }
}
