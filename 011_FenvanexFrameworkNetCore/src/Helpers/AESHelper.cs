using System.Security.Cryptography;
using System.Text;

namespace Fenvanex.Framework.Net.Core.Helpers
{
    public static class AESHelper
    {
        /// <summary>
        /// AES dont la clé (keySize bits) et l'IV sont dérivés de la graine : la même graine et la même taille redonnent la même clé.
        /// </summary>
        public static Aes Create(string seed, int keySize)
        {
            byte[] seedBytes = Encoding.UTF8.GetBytes(seed);
            var aes = Aes.Create();
            aes.KeySize = keySize;
            aes.Key = SHA256.HashData(seedBytes)[..(keySize / 8)];
            aes.IV = MD5.HashData(seedBytes);
            return aes;
        }
    }
}
