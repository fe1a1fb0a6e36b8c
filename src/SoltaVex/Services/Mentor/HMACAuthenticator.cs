using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Used to create the stat verification signature.
    /// </summary>
    public class HMACAuthenticator
    {
        public HMACAuthenticator()
        {
        }

        /// <summary>
        /// Creates the signature and adds it to the data object.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="secret"></param>
        public static void SignData(Hashtable data, string secret)
        {
            data["signature"] = CreateSignature(data, secret);
        }

        /// <summary>
        /// Uses the supplied secret and hashtable to create a signature.
        /// </summary>
        private static string CreateSignature(Hashtable data, string secret)
        {
            ASCIIEncoding encoder = new ASCIIEncoding();

            // The secret is both the HMAC key and a suffix of the text being hashed. The server
            // must build the same string for the signatures to match.
            string dataText = QueryWriter.WriteData(data) + secret;

            // ASCII encoding turns any non-ASCII character into '?', so such keys or values are
            // signed as if they held '?'.
            byte[] keyBytes = encoder.GetBytes(secret);
            byte[] messageBytes = encoder.GetBytes(dataText);
            using (HMACSHA1 hmacsha1 = new HMACSHA1(keyBytes))
            {
                byte[] hashMessage = hmacsha1.ComputeHash(messageBytes);
                return System.Convert.ToBase64String(hashMessage);
            }
        }
    }
}
