using System;
using System.Text;
using System.Security.Cryptography;

namespace RhythmDestruction_Windows.Source.Helper
{
    /// <summary>
    /// Both directions use DESCryptoServiceProvider with ECB mode and zero padding. Encrypt and
    /// Decrypt must be given the same useKey2 value.
    /// </summary>
    public class Crypto3DES
    {
        #region public Members

        /// <summary>
        /// The secret key for encryption. Should be replaced.
        /// </summary>
        public string Key { get { return "SECRET01"; } }

        public string Key2 { get { return "SECRET02"; } }

        /// <summary>
        /// The first read sets this to UTF-8 when no encoding has been assigned.
        /// </summary>
        public Encoding Encoding { get { if (encoding == null) { encoding = Encoding.UTF8; } return encoding; } set { encoding = value; } }

        #endregion

        #region private Members

        private Encoding encoding;

        #endregion

        #region public Constructors

        public Crypto3DES()
        {
            
        }
        #endregion

        /// <summary>
        /// An encryption shorthand. The parameter is optional.
        /// </summary>
        public string Encrypt3DES(string strString)
        {
            return Encrypt3DES(strString, false);
        }
        
        /// <summary>
        /// An encryption shorthand. The parameter is optional.
        /// </summary>
        public string Encrypt3DES(string strString, bool useKey2)
        {
            ICryptoTransform transform;

            //initialize the transform
            var des = new DESCryptoServiceProvider
            { 
                Key = Encoding.GetBytes(useKey2 ? Key2 : Key), 
                Mode = CipherMode.ECB, 
                Padding = PaddingMode.Zeros 
            };

            //create the final transform
            transform = des.CreateEncryptor();

            //return result
            byte[] bytes = encoding.GetBytes(strString);
            return Convert.ToBase64String(transform.TransformFinalBlock(bytes, 0, bytes.Length));
        }


        /// <summary>
        /// A decryption shorthand. The parameter is optional.
        /// </summary>
        public string Decrypt3DES(string strString)
        {
            return Decrypt3DES(strString, false);
        }
        
        /// <summary>
        /// A decryption shorthand. The parameter is optional.
        /// </summary>
        public string Decrypt3DES(string strString, bool useKey2)
        {
            ICryptoTransform transform;
            byte[] data;

            //initialize the transform
            var key = Encoding.UTF8.GetBytes(useKey2 ? Key2 : Key);
            // Decryption always uses UTF-8 for both the key and the result, whatever Encoding
            // holds. Round trips match only while Encoding stays UTF-8. The key strings must
            // encode to 8 bytes, the DES key size, or setting Key throws.
            var des = new DESCryptoServiceProvider
            {
                Key = key,
                Mode = CipherMode.ECB,
                Padding = PaddingMode.Zeros
            };

            //create the final transform and the predata
            transform = des.CreateDecryptor();
            // The input must be Base64 as produced by Encrypt3DES. Anything else throws
            // FormatException.
            data = Convert.FromBase64String(strString);

            //create the return
            var sRetVal = Encoding.UTF8.GetString(transform.TransformFinalBlock(data, 0, data.Length));

            // Zero padding fills the last 8-byte block with zero bytes, and decryption keeps them.
            // Trimming removes that padding, but it also strips any '\0' characters the plaintext
            // itself ended with.
            return sRetVal.TrimEnd('\0');
        }
    }
}
