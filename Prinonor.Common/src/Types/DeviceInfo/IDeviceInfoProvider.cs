using System;

namespace Prinonor.Common.Types.DeviceInfo
{
    /// <summary>
    /// Facts about the device and the installed app, supplied by the platform.
    /// </summary>
    public interface IDeviceInfoProvider
    {
        /// <summary>
        /// An id that stays the same for this device and app installation.
        /// </summary>
        string UniqueDeviceId { get; }

        /// <summary>
        /// The version of the installed app, or null when the platform cannot tell.
        /// </summary>
        Version Version { get; }
    }
}
