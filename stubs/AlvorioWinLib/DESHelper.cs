// Stand-in for the maker's AlvorioWinLib: real DES decryption (CBC, PKCS7) with this stand-in's
// own key and IV, which the service's config values are encrypted with.
using System.Security.Cryptography;
using System.Text;

namespace AlvorioWinLib.Common.Security
{
    public static class DESHelper
    {
        private static readonly byte[] Key = Encoding.ASCII.GetBytes("StandIn8");

        public static byte[] DesDecrypt(byte[] data)
        {
            using (var des = new DESCryptoServiceProvider { Key = Key, IV = Key })
            using (var decryptor = des.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
