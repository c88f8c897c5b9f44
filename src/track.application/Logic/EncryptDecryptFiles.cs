/*
 * Encodes strings and byte arrays by XOR-ing them with a repeating key held in one static array,
 * which every instance and static method shares. On encoding a string is XOR-ed and then
 * Base64-encoded over its UTF-16 bytes, and decoding runs the two steps in reverse. Either
 * constructor overwrites the shared key. The static Encode and Decode load the key from a file in
 * the given folder only while it is still null. Failures return an empty string or null rather
 * than throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace track.application.Logic
{
    public class EncryptDecryptFiles
    {
        /// <summary>
        /// The same array serves all instances, so creating another instance replaces the key that
        /// earlier callers used.
        /// </summary>
        private static byte[] _Keys;

        public static byte[] Keys
        {
            // Getting
            get
            {
                return _Keys;
            }

            // Setting
            set
            {
                _Keys = value;
            }
        }

        /// <summary>
        /// Construtor para a criação das chaves randomicas
        /// </summary>
        public EncryptDecryptFiles()
        {
            using (RandomNumberGenerator Gerador = RandomNumberGenerator.Create())
            {
                // The constructor fills 1024 random bytes, so this key differs on every run and
                // must be kept to decode later.
                _Keys = new byte[1024];

                Gerador.GetBytes(_Keys);
            }
        }

        /// <summary>
        /// Construtor que recebe as chaves a usar
        /// </summary>
        /// <param name="pKeys"></param>
        public EncryptDecryptFiles(byte[] pKeys)
        {
            _Keys = pKeys;
        }

        public static string Encode(string pText, string path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar)) path += Path.DirectorySeparatorChar;
            // The key file is read only while no key is set, so a key already set through a
            // constructor or Keys takes precedence.
            if (_Keys == null && File.Exists(path + "BrandingItens.dll")) _Keys = File.ReadAllBytes(path + "BrandingItens.dll");
            return Convert(pText, Sentido.OriginalFinal);
        }

        public static string Decode(string pText, string path)
        {
            if (!path.EndsWith(Path.DirectorySeparatorChar)) path += Path.DirectorySeparatorChar;
            // If the file is missing and no key is set, Convert hits a null key inside its try and
            // returns "".
            if (_Keys == null && File.Exists(path + "BrandingItens.dll")) _Keys = File.ReadAllBytes(path + "BrandingItens.dll");
            return Convert(pText, Sentido.FinalOriginal);
        }

        public byte[] EncodeObj(byte[] pObj)
        {
            return ConvertObj(pObj);
        }

        public byte[] DecodeObj(byte[] pObj)
        {
            // XOR is its own inverse, so decoding is the same call as encoding.
            return ConvertObj(pObj);
        }

        /// <summary>
        /// Converte uma string para encriptar ou desencriptar
        /// </summary>
        /// <param name="pText"></param>
        /// <param name="pSentido"></param>
        /// <returns></returns>
        private static string Convert(string pText, Sentido pSentido)
        {
            string sReturn;
            try
            {
                // Decoding must undo Base64 before the XOR, which mirrors encoding, where XOR
                // comes first.
                if (pSentido == Sentido.FinalOriginal)
                    pText = DecodeFrom64(pText); //64x

                int num = 0;
                int a = 0;
                char[] chars = pText.ToCharArray();
                char[] chData = new char[chars.Length];

                for (num = 0; num < chars.Length; num++)
                {
                    // XOR with a byte changes only the low 8 bits of each UTF-16 char. For
                    // example, 'A' (65) ^ 3 gives 66 ('B'), and XOR-ing again gives 'A' back.
                    chData[num] = (char)(_Keys[a] ^ chars[num]);
                    // The key index wraps to 0 after the last byte. With a 3-byte key the indices
                    // run 0,1,2,0,1.
                    if (a < (_Keys.Length - 1)) a++; else a = 0;
                }

                sReturn = new string(chData);

                if (pSentido == Sentido.OriginalFinal)
                    sReturn = EncodeTo64(sReturn); //64x
            }
            catch (Exception)
            {
                // Null text, a null or empty key, or invalid Base64 on decode all end here, so
                // callers cannot tell a failure from an empty input.
                sReturn = "";
            }
            return sReturn;
        }

        /// <summary>
        /// Converte um object para encriptar ou desencriptar
        /// </summary>
        /// <param name="pObject"></param>
        /// <returns></returns>
        public byte[] ConvertObj(byte[] pObject)
        {
            byte[] result;
            try
            {
                int num = 0;
                int a = 0;
                result = new byte[pObject.Length];

                for (num = 0; num < pObject.Length; num++)
                {
                    result[num] = (byte)(_Keys[a] ^ pObject[num]);
                    if (a < (_Keys.Length - 1)) a++; else a = 0;
                }
            }
            catch (Exception)
            {
                // A null input or an unusable key gives null instead of an array.
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Codifica uma string para base 64
        /// </summary>
        /// <param name="toEncode"></param>
        public static string EncodeTo64(string toEncode)
        {
            // Encoding.Unicode is UTF-16 little-endian, two bytes per char, and it must match
            // DecodeFrom64.
            byte[] toEncodeAsBytes = System.Text.Encoding.Unicode.GetBytes(toEncode);
            string returnValue = System.Convert.ToBase64String(toEncodeAsBytes);
            return returnValue;
        }

        /// <summary>
        /// Decodifica uma string de base64 para normal
        /// </summary>
        /// <param name="encodedData"></param>
        public static string DecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes = System.Convert.FromBase64String(encodedData);
            string returnValue = System.Text.Encoding.Unicode.GetString(encodedDataAsBytes);
            return returnValue;
        }
    }
}
