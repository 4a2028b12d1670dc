/*
 * Keeps one staff ID and one password in memory, with the password held only in encrypted form and
 * the device's unique ID used as the encryption password. StorePassword overwrites both values and
 * ClearPassword drops both. CheckPasswordAndStaffId decrypts through RetrievePassword to compare.
 */
using Prinonor.Common;
using Prinonor.Common.Types.DeviceInfo;

namespace BelviNix.Core.Services.Password {
    public class PasswordService : IPasswordService {
        private readonly ICryptService _cryptService;
        private readonly IDeviceInfoProvider _deviceInfoProvider;
        
        private string _staffId;
        private string _storedPassword;

        public PasswordService(ICryptService cryptService, IDeviceInfoProvider deviceInfoProvider) {
            _cryptService = cryptService.NotNull();
            _deviceInfoProvider = deviceInfoProvider.NotNull();
        }

        /// <summary>
        /// Rejects a null password even when nothing is stored, because RetrievePassword then also
        /// returns null and the two would compare equal.
        /// </summary>
        public bool CheckPasswordAndStaffId(string password, string staffId) {
            var staffIdEquals = staffId == _staffId;
            var passwordNotNull = password != null;
            var passwordEquals = RetrievePassword() == password;
            
            return staffIdEquals && passwordNotNull && passwordEquals;
        }

        public string RetrievePassword() {
            // Before any StorePassword, or after ClearPassword, there is nothing to decrypt.
            if (_storedPassword == null) {
                return null;
            }
            
            var uniqueDeviceId = _deviceInfoProvider.UniqueDeviceId;
            return _cryptService.SimpleDecryptWithPassword(_storedPassword, uniqueDeviceId);
        }

        public void StorePassword(string password, string staffId) {
            _staffId = staffId;
            var uniqueDeviceId = _deviceInfoProvider.UniqueDeviceId;
            _storedPassword = _cryptService.SimpleEncryptWithPassword(password, uniqueDeviceId);
        }

        public void ClearPassword() {
            _storedPassword = null;
            _staffId = null;
        }
    }
}
