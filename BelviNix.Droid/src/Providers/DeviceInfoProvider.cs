using System;
using System.IO;
using Prinonor.Common.Types.DeviceInfo;

namespace Prinonor.Common.MvvmCross.Droid.Providers
{
    /// <summary>
    /// The device id is a GUID created on first use and kept in the file "device_id" in the app's
    /// private folder, so it stays the same for this installation. The version is the app
    /// assembly's.
    /// </summary>
    public class DeviceInfoProvider : IDeviceInfoProvider
    {
        private const string DeviceIdFileName = "device_id";

        private readonly Lazy<string> _uniqueDeviceId = new Lazy<string>(LoadOrCreateDeviceId);

        public string UniqueDeviceId => _uniqueDeviceId.Value;

        public Version Version => typeof(DeviceInfoProvider).Assembly.GetName().Version;

        private static string LoadOrCreateDeviceId()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var path = Path.Combine(folder, DeviceIdFileName);
            if (File.Exists(path) && Guid.TryParse(File.ReadAllText(path).Trim(), out var stored))
            {
                return stored.ToString();
            }

            var id = Guid.NewGuid().ToString();
            Directory.CreateDirectory(folder);
            File.WriteAllText(path, id);
            return id;
        }
    }
}
