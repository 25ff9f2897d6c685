// Stand-in for Plugin.Permissions (CrossPermissions, BasePermission, CameraPermission, IPermissions,
// PermissionStatus): a permission is Unknown until requested, then Granted for the rest of the run, as if the
// user allowed it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// The state of a permission.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    /// <summary>
    /// Checks and requests permissions.
    /// </summary>
    public interface IPermissions
    {
        /// <summary>
        /// Returns the current state of the permission.
        /// </summary>
        Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new();

        /// <summary>
        /// Asks for the permission and returns the state afterwards.
        /// </summary>
        Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new();
    }
}

namespace Plugin.Permissions
{
    /// <summary>
    /// Base of every permission type.
    /// </summary>
    public abstract class BasePermission
    {
    }

    /// <summary>
    /// Use of the camera.
    /// </summary>
    public class CameraPermission : BasePermission
    {
    }

    /// <summary>
    /// Gives the permission service.
    /// </summary>
    public static class CrossPermissions
    {
        private static readonly IPermissions Instance = new DevicePermissions();

        /// <summary>
        /// The permission service of this device.
        /// </summary>
        public static IPermissions Current
        {
            get { return Instance; }
        }

        private sealed class DevicePermissions : IPermissions
        {
            private readonly Dictionary<Type, PermissionStatus> statuses = new Dictionary<Type, PermissionStatus>();

            public Task<PermissionStatus> CheckPermissionStatusAsync<T>() where T : BasePermission, new()
            {
                lock (statuses)
                {
                    return Task.FromResult(statuses.TryGetValue(typeof(T), out PermissionStatus status) ? status : PermissionStatus.Unknown);
                }
            }

            public Task<PermissionStatus> RequestPermissionAsync<T>() where T : BasePermission, new()
            {
                lock (statuses)
                {
                    statuses[typeof(T)] = PermissionStatus.Granted;
                    return Task.FromResult(PermissionStatus.Granted);
                }
            }
        }
    }
}
