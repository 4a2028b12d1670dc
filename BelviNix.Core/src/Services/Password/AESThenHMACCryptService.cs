/*
 * Turns a secret into one Base64 string laid out as encryption salt (8 bytes), authentication salt
 * (8), IV (16), CBC cipher text and a 32-byte HMAC tag. Decryption reads the same layout back. It
 * checks the tag before decrypting and returns null for null input, too short input or a tag
 * mismatch.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace BelviNix.Core.Services.Password
{
    /// <summary>
    /// Encrypts with AES-CBC, then authenticates salts, IV and cipher text with an HMAC-SHA256;
    /// both keys are derived from the password with PBKDF2 and their own salts.
    /// </summary>
    public class AESThenHMACCryptService : ICryptService
    {
        private const int KeyBytes = 32;
        private const int SaltBytes = 8;
        private const int Iterations = 10000;

        public string SimpleEncryptWithPassword(string secret, string password)
        {
            if (secret == null)
            {
                return null;
            }
            // New salts and a new IV on every call, so the same secret encrypted twice gives
            // different strings.
            var cryptSalt = RandomNumberGenerator.GetBytes(SaltBytes);
            var authSalt = RandomNumberGenerator.GetBytes(SaltBytes);
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(password, cryptSalt);
                aes.GenerateIV();
                // EncryptCbc pads with PKCS7 by default. A 5-byte secret gives 16 cipher bytes, so
                // the message is 8+8+16+16+32 = 80 bytes.
                var cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(secret), aes.IV);
                using (var stream = new MemoryStream())
                {
                    stream.Write(cryptSalt);
                    stream.Write(authSalt);
                    stream.Write(aes.IV);
                    stream.Write(cipher);
                    // The body is copied before the tag is written, so the tag covers salts, IV
                    // and cipher text but not itself.
                    var body = stream.ToArray();
                    var tag = HMACSHA256.HashData(DeriveKey(password, authSalt), body);
                    stream.Write(tag);
                    return Convert.ToBase64String(stream.ToArray());
                }
            }
        }

        public string SimpleDecryptWithPassword(string encrypted, string password)
        {
            if (encrypted == null)
            {
                return null;
            }
            // Text that is not valid Base64 throws FormatException here instead of returning null.
            var message = Convert.FromBase64String(encrypted);
            // Both salts plus AES's 16-byte IV make 32 header bytes. With the 32-byte tag, any
            // message under 64 bytes is rejected.
            const int headerLength = 2 * SaltBytes + 16;
            var tagLength = HMACSHA256.HashSizeInBytes;
            if (message.Length < headerLength + tagLength)
            {
                return null;
            }
            var body = message.AsSpan(0, message.Length - tagLength);
            var authKey = DeriveKey(password, message.AsSpan(SaltBytes, SaltBytes).ToArray());
            var expectedTag = HMACSHA256.HashData(authKey, body);
            // FixedTimeEquals takes the same time wherever the bytes differ. A wrong password also
            // fails here and yields null.
            if (!CryptographicOperations.FixedTimeEquals(expectedTag, message.AsSpan(message.Length - tagLength)))
            {
                return null;
            }
            using (var aes = Aes.Create())
            {
                aes.Key = DeriveKey(password, message.AsSpan(0, SaltBytes).ToArray());
                var iv = message.AsSpan(2 * SaltBytes, 16);
                // Only the cipher text between header and tag is decrypted.
                var plain = aes.DecryptCbc(body.Slice(headerLength), iv);
                return Encoding.UTF8.GetString(plain);
            }
        }

        private static byte[] DeriveKey(string password, byte[] salt)
        {
            // A null password is treated as an empty string. 10000 SHA-256 iterations yield a
            // 32-byte key, which gives AES-256.
            return Rfc2898DeriveBytes.Pbkdf2(password ?? string.Empty, salt, Iterations, HashAlgorithmName.SHA256, KeyBytes);
        }
    }
}
