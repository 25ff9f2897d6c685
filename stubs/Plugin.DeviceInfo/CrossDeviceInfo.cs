// Stand-in for Xam.Plugin.DeviceInfo (CrossDeviceInfo, IDeviceInfo): the device id is PELVOFEN_DEVICE_ID if set,
// else this machine's /etc/machine-id, else the machine name.
using System;
using System.IO;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    /// <summary>
    /// Facts about the device.
    /// </summary>
    public interface IDeviceInfo
    {
        /// <summary>
        /// A stable id for this device.
        /// </summary>
        string Id { get; }
    }
}

namespace Plugin.DeviceInfo
{
    /// <summary>
    /// Gives the device facts.
    /// </summary>
    public static class CrossDeviceInfo
    {
        private static readonly Lazy<IDeviceInfo> Instance = new Lazy<IDeviceInfo>(() => new MachineDeviceInfo());

        /// <summary>
        /// The device facts of this machine.
        /// </summary>
        public static IDeviceInfo Current
        {
            get { return Instance.Value; }
        }

        private sealed class MachineDeviceInfo : IDeviceInfo
        {
            public string Id
            {
                get
                {
                    string id = Environment.GetEnvironmentVariable("PELVOFEN_DEVICE_ID");
                    if (string.IsNullOrWhiteSpace(id) && File.Exists("/etc/machine-id"))
                    {
                        id = File.ReadAllText("/etc/machine-id");
                    }

                    return string.IsNullOrWhiteSpace(id) ? Environment.MachineName : id.Trim();
                }
            }
        }
    }
}
