using System.Security.Cryptography;
using System.Text;

namespace track.domain.Helpers
{
    /// <summary>
    /// Encrypts the personal fields stored on rows (company, birth date, fiscal number...): TripleDES (ECB, PKCS7)
    /// with the MD5 of the application key, UTF-8 text, Base64 result. Empty stays empty.
    /// </summary>
    public static class CryptorEngine
    {
        private const string SecurityKey = "time.track";

        /// <summary>
        /// The Base64 cipher text of the value; null or empty gives an empty string.
        /// </summary>
        public static string Encrypt(string toEncrypt)
        {
            if (string.IsNullOrEmpty(toEncrypt))
                return string.Empty;

            using (TripleDES tdes = CreateAlgorithm())
            using (ICryptoTransform transform = tdes.CreateEncryptor())
            {
                byte[] data = Encoding.UTF8.GetBytes(toEncrypt);
                byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(result);
            }
        }

        /// <summary>
        /// The plain text of a value made by Encrypt; null or empty gives an empty string, and a value that is not
        /// such a cipher text (e.g. a row saved before encryption) is returned unchanged.
        /// </summary>
        public static string Decrypt(string cipherString)
        {
            if (string.IsNullOrEmpty(cipherString))
                return string.Empty;

            try
            {
                byte[] data = Convert.FromBase64String(cipherString);
                if (data.Length == 0 || data.Length % 8 != 0)
                    return cipherString;

                using (TripleDES tdes = CreateAlgorithm())
                using (ICryptoTransform transform = tdes.CreateDecryptor())
                {
                    byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                    return new UTF8Encoding(false, true).GetString(result);
                }
            }
            catch (FormatException)
            {
                return cipherString;
            }
            catch (CryptographicException)
            {
                return cipherString;
            }
            catch (ArgumentException)
            {
                return cipherString;
            }
        }

        // TripleDES keyed with the MD5 of the application key.
        private static TripleDES CreateAlgorithm()
        {
            TripleDES tdes = TripleDES.Create();
            tdes.Key = MD5.HashData(Encoding.UTF8.GetBytes(SecurityKey));
            tdes.Mode = CipherMode.ECB;
            tdes.Padding = PaddingMode.PKCS7;
            return tdes;
        }
    }
}
