namespace BelviNix.Core.Services.Password
{
    public interface IPasswordService
    {
        bool CheckPasswordAndStaffId(string password, string staffId);

        string RetrievePassword();

        void StorePassword(string password, string staffId);

        void ClearPassword();
    }

    public interface ICryptService
    {
        /// <summary>
        /// Encrypts the secret with keys derived from the password; the result is Base64 text.
        /// </summary>
        string SimpleEncryptWithPassword(string secret, string password);

        /// <summary>
        /// Null when the text was not made with this password or was changed.
        /// </summary>
        string SimpleDecryptWithPassword(string encrypted, string password);
    }
}
