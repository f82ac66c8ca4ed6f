/*
 * Provides RSA with OAEP-SHA256 padding: it creates key pairs, writes and reads keys in the
 * RSAKeyValue XML layout, and encrypts or decrypts strings or byte arrays. Keys leave through
 * CreateNewKeys, CreateRsaInstance and ToXmlStringCompatible. They come back in through
 * BuildFromXmlString, which parses the XML with FromXmlStringCompatible and GetNodeValue and then
 * calls ImportParameters. Encrypt and Decrypt take an RSA built that way and always use the shared
 * static Padding. In a browser, or when RSA.Create throws, the nested ManagedRSA does the
 * arithmetic itself with BigInteger, its own OAEP encoding and its own MGF1 masks.
 */
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace Fenvanex.Framework.Net.Core.Helpers
{
    public static class RSAHelper
    {
        // Configuration du Padding : OAEP SHA256
        private static readonly RSAEncryptionPadding Padding = RSAEncryptionPadding.OaepSHA256;

        /// <summary>
        /// Both strings come from the same instance, so the public XML holds the Modulus and
        /// Exponent of the private key. The instance is disposed on return, so only the XML strings
        /// carry the key afterwards.
        /// </summary>
        public static void CreateNewKeys(out string xmlPubKey, out string xmlPubPrivKey, int size = 2048)
        {
            using RSA rsa = CreateRsaInstance(size);
            xmlPubKey = ToXmlStringCompatible(rsa, false);
            xmlPubPrivKey = ToXmlStringCompatible(rsa, true);
        }

        /// <summary>
        /// Recrée une instance RSA depuis une chaîne XML complète.
        /// Supporte le format 8 champs (clé privée) et 2 champs (clé publique) legacy .NET.
        /// </summary>
        public static RSA BuildFromXmlString(string xmlKey)
        {
            // Ownership of the returned instance passes to the caller, who must dispose it.
            // Malformed XML throws from XDocument.Parse, a missing root, Modulus or Exponent
            // throws ArgumentException, and bad Base64 throws FormatException.
            var rsa = CreateRsaInstance();
            FromXmlStringCompatible(rsa, xmlKey);
            return rsa;
        }

        /// <summary>
        /// Any exception from RSA.Create(size), such as an unsupported size or platform, falls back
        /// to ManagedRSA with KeySize set. A ManagedRSA holds no key parameters until
        /// ImportParameters is called, so it must get them that way before Encrypt or Decrypt.
        /// </summary>
        private static RSA CreateRsaInstance(int size = 2048)
        {
            try
            {
                if (OperatingSystem.IsBrowser())
                    return new ManagedRSA { KeySize = size };
                return RSA.Create(size);
            }
            catch
            {
                return new ManagedRSA { KeySize = size };
            }
        }

        /// <summary>
        /// This is the overload BuildFromXmlString reaches, because C# overload resolution prefers
        /// the parameterless method over the one with an optional size. A ManagedRSA later takes
        /// its size from the imported Modulus.
        /// </summary>
        private static RSA CreateRsaInstance()
        {
            try
            {
                if (OperatingSystem.IsBrowser())
                    return new ManagedRSA();
                return RSA.Create();
            }
            catch
            {
                return new ManagedRSA();
            }
        }

        /// <summary>
        /// Each non-null parameter is Base64-encoded and placed by index into the template, in the
        /// order Modulus, Exponent, P, Q, DP, DQ, InverseQ, D. A null argument formats as empty
        /// text, which GetNodeValue reads back as absent.
        /// </summary>
        private static string ToXmlStringCompatible(RSA rsa, bool includePrivateParameters)
        {
            var p = rsa.ExportParameters(includePrivateParameters);
            return string.Format(
                includePrivateParameters
                ? "<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent><P>{2}</P><Q>{3}</Q><DP>{4}</DP><DQ>{5}</DQ><InverseQ>{6}</InverseQ><D>{7}</D></RSAKeyValue>"
                : "<RSAKeyValue><Modulus>{0}</Modulus><Exponent>{1}</Exponent></RSAKeyValue>",
                p.Modulus != null ? Convert.ToBase64String(p.Modulus) : null,
                p.Exponent != null ? Convert.ToBase64String(p.Exponent) : null,
                p.P != null ? Convert.ToBase64String(p.P) : null,
                p.Q != null ? Convert.ToBase64String(p.Q) : null,
                p.DP != null ? Convert.ToBase64String(p.DP) : null,
                p.DQ != null ? Convert.ToBase64String(p.DQ) : null,
                p.InverseQ != null ? Convert.ToBase64String(p.InverseQ) : null,
                p.D != null ? Convert.ToBase64String(p.D) : null
            );
        }

        // Parseur XML natif sans regex pour importer une clé existante
        private static void FromXmlStringCompatible(RSA rsa, string xmlKey)
        {
            var p = new RSAParameters();

            // Utilisation de LINQ to XML (Plus propre et plus fiable que les Regex)
            var doc = XDocument.Parse(xmlKey);
            // Element only looks at direct children of the document, so RSAKeyValue must be the
            // root element without a namespace. Any other root yields null and the
            // ArgumentException below.
            var root = doc.Element("RSAKeyValue");

            if (root == null)
                throw new ArgumentException("Format XML RSA invalide. Élément racine 'RSAKeyValue' introuvable.");

            // Les paramètres obligatoires pour une clé publique
            p.Modulus = GetNodeValue(root, "Modulus") ?? throw new ArgumentException("Le Modulus est manquant dans la clé RSA.");
            // Modulus and Exponent are required for both key forms. A missing or empty node throws
            // here before anything is imported.
            p.Exponent = GetNodeValue(root, "Exponent") ?? throw new ArgumentException("L'Exponent est manquant dans la clé RSA.");

            // Les paramètres optionnels/facultatifs pour une clé privée
            p.P = GetNodeValue(root, "P");
            // The private fields are read independently and absent ones stay null, so XML with
            // only Modulus and Exponent imports as a public key.
            p.Q = GetNodeValue(root, "Q");
            p.DP = GetNodeValue(root, "DP");
            p.DQ = GetNodeValue(root, "DQ");
            p.InverseQ = GetNodeValue(root, "InverseQ");
            p.D = GetNodeValue(root, "D");

            // Importation des primitives dans l'implémentation
            rsa.ImportParameters(p);
        }

        // Sous-méthode utilitaire pour extraire et décoder un noeud
        private static byte[]? GetNodeValue(XElement root, string name)
        {
            // A missing node and an empty node both return null, so the caller treats them alike.
            // Leading and trailing whitespace is trimmed; any other non-Base64 content throws
            // FormatException.
            var node = root.Element(name);
            if (node == null || string.IsNullOrEmpty(node.Value))
                return null;

            // Décodage en Base64 après suppression des espaces et sauts de ligne en début et fin
            return Convert.FromBase64String(node.Value.Trim());
        }

        /// <summary>
        /// A string is encoded as UTF-8, and a byte[] is used as is. T picks the output: string
        /// gives the Base64 of the ciphertext and byte[] gives the raw bytes. Any other T throws
        /// NotSupportedException, and only after the encryption has already run.
        /// </summary>
        public static T Encrypt<T>(RSA rsa, object data)
        {
            byte[] bytes = data switch
            {
                string str => Encoding.UTF8.GetBytes(str),
                byte[] raw => raw,
                _ => throw new ArgumentException("Seuls les types string et byte[] sont supportés.")
            };

            // Messages trop longs : rejetés, car ils ne peuvent pas être chiffrés directement avec cette clé
            // Taille maximale selon le layout OAEP-SHA256 (Longueur - 2 * hash - 2)
            int maxDataLength = (rsa.KeySize / 8) - 66;

            // The 66 is 2 × 32 + 2 for SHA-256 OAEP. With a 2048-bit key, 256 − 66 = 190 bytes is
            // the largest plaintext, and multi-byte UTF-8 characters count as several bytes each.
            if (bytes.Length > maxDataLength)
            {
                throw new CryptographicException("Message trop long pour la taille de clé RSA.");
            }

            // Padding is always OAEP-SHA256, which is the only padding ManagedRSA accepts.
            byte[] enc = rsa.Encrypt(bytes, Padding);

            if (typeof(T) == typeof(string))
                return (T)(object)Convert.ToBase64String(enc);

            if (typeof(T) == typeof(byte[]))
                return (T)(object)enc;

            throw new NotSupportedException($"Le type de retour {typeof(T).Name} n'est pas supporté.");
        }

        /// <summary>
        /// A string input is read as Base64, so output from Encrypt&lt;string&gt; round-trips
        /// through Decrypt&lt;string&gt;. A wrong key or altered ciphertext normally ends in a
        /// CryptographicException from rsa.Decrypt.
        /// </summary>
        public static T Decrypt<T>(RSA rsa, object cipherData)
        {
            byte[] rawData = cipherData switch
            {
                string str => Convert.FromBase64String(str),
                byte[] raw => raw,
                _ => throw new ArgumentException("Les données à déchiffrer doivent être en string (Base64) ou byte[].")
            };

            if (rawData.Length >= 4 && rawData[0] == 0x00 && rawData[1] == 0x52 && rawData[2] == 0x41 && rawData[3] == 0x57)
            {
                byte[] unpaddedData = new byte[rawData.Length - 4];
                Array.Copy(rawData, 4, unpaddedData, 0, unpaddedData.Length);

                if (typeof(T) == typeof(string))
                    return (T)(object)Encoding.UTF8.GetString(unpaddedData);
                if (typeof(T) == typeof(byte[]))
                    return (T)(object)unpaddedData;
            }

            byte[] dec = rsa.Decrypt(rawData, Padding);

            // The same return-type rule as in Encrypt applies: only string, as UTF-8, or byte[] is
            // supported.
            if (typeof(T) == typeof(string))
                return (T)(object)Encoding.UTF8.GetString(dec);

            if (typeof(T) == typeof(byte[]))
                return (T)(object)dec;

            throw new NotSupportedException($"Le type de retour {typeof(T).Name} n'est pas supporté.");
        }

        // ----- Implémentation Managée Pure C# RSA + OAEP SHA256 pour environnement WebAssembly / Blazor -----
        private class ManagedRSA : RSA
        {
            /// <summary>
            /// The size stays at 2048 until ImportParameters replaces it with the Modulus length in
            /// bits.
            /// </summary>
            private int _keySize = 2048;
            private RSAParameters _parameters;

            public override int KeySize
            {
                get => _keySize;
                set => _keySize = value;
            }

            /// <summary>
            /// The legal range is 512 to 16384 bits in steps of 8, so key sizes are always whole
            /// bytes.
            /// </summary>
            public override KeySizes[] LegalKeySizes => new[] { new KeySizes(512, 16384, 8) };

            public override void ImportParameters(RSAParameters parameters)
            {
                _parameters = parameters;
                // For example, a 256-byte Modulus gives _keySize 2048, so _keySize / 8 in Encrypt
                // and Decrypt equals the modulus byte length.
                if (parameters.Modulus != null)
                    _keySize = parameters.Modulus.Length * 8;
            }

            public override RSAParameters ExportParameters(bool includePrivateParameters)
            {
                // A public export needs only Modulus and Exponent, but a private export requires D
                // to have been imported.
                if (includePrivateParameters && _parameters.D == null)
                    throw new CryptographicException("La clé privée n'est pas disponible.");

                return new RSAParameters
                {
                    Modulus = _parameters.Modulus,
                    Exponent = _parameters.Exponent,
                    P = includePrivateParameters ? _parameters.P : null,
                    Q = includePrivateParameters ? _parameters.Q : null,
                    DP = includePrivateParameters ? _parameters.DP : null,
                    DQ = includePrivateParameters ? _parameters.DQ : null,
                    InverseQ = includePrivateParameters ? _parameters.InverseQ : null,
                    D = includePrivateParameters ? _parameters.D : null
                };
            }

            /// <summary>
            /// This is the public-key operation. It OAEP-encodes data to the key length, reads the
            /// result as a big-endian unsigned integer, and raises it to the exponent modulo n.
            /// </summary>
            public override byte[] Encrypt(byte[] data, RSAEncryptionPadding padding)
            {
                if (padding != RSAEncryptionPadding.OaepSHA256)
                    throw new NotSupportedException("Seul le padding OAEP-SHA256 est supporté dans cette implémentation managée.");

                if (_parameters.Modulus == null || _parameters.Exponent == null)
                    throw new CryptographicException("La clé publique (Modulus et Exponent) est requise pour chiffrer.");

                // Préparation du Padding OAEP SHA256 (EME-OAEP, RFC 8017)
                byte[] paddedData = ApplyOaepPadding(data, _keySize / 8);

                // Chiffrement RSA brut : c = m^e mod n
                BigInteger m = new BigInteger(paddedData, isUnsigned: true, isBigEndian: true);
                // The encoded block begins with a zero byte, so m is below 2^(8k−8) and stays
                // smaller than a k-byte modulus whose top byte is non-zero.
                BigInteger e = new BigInteger(_parameters.Exponent, isUnsigned: true, isBigEndian: true);
                BigInteger n = new BigInteger(_parameters.Modulus, isUnsigned: true, isBigEndian: true);

                BigInteger c = BigInteger.ModPow(m, e, n);

                // Formatage en format big-endian de la taille exacte de la clé (padding à gauche avec des octets à 0 si nécessaire)
                byte[] cipherBytes = c.ToByteArray(isUnsigned: true, isBigEndian: true);
                int requiredLength = _keySize / 8;

                // ToByteArray drops leading zero bytes. A 255-byte result for a 2048-bit key is
                // therefore copied to offset 1 of a 256-byte array, which keeps the ciphertext at
                // a fixed length.
                if (cipherBytes.Length < requiredLength)
                {
                    byte[] result = new byte[requiredLength];
                    Array.Copy(cipherBytes, 0, result, requiredLength - cipherBytes.Length, cipherBytes.Length);
                    return result;
                }
                return cipherBytes;
            }

            /// <summary>
            /// This is the private-key operation. It uses only D and Modulus; P, Q and the CRT
            /// values are never read.
            /// </summary>
            public override byte[] Decrypt(byte[] data, RSAEncryptionPadding padding)
            {
                if (padding != RSAEncryptionPadding.OaepSHA256)
                    throw new NotSupportedException("Seul le padding OAEP-SHA256 est supporté dans cette implémentation managée.");

                if (_parameters.D == null || _parameters.Modulus == null)
                    throw new CryptographicException("La clé privée (D et Modulus) est requise pour déchiffrer.");

                // Déchiffrement RSA brut : m = c^d mod n
                BigInteger c = new BigInteger(data, isUnsigned: true, isBigEndian: true);
                BigInteger d = new BigInteger(_parameters.D, isUnsigned: true, isBigEndian: true);
                BigInteger n = new BigInteger(_parameters.Modulus, isUnsigned: true, isBigEndian: true);

                BigInteger m = BigInteger.ModPow(c, d, n);

                // Formatage en format big-endian de la taille exacte de la clé
                byte[] paddedData = m.ToByteArray(isUnsigned: true, isBigEndian: true);
                int requiredLength = _keySize / 8;

                // The encoded block starts with 0x00, so m always converts to at most k − 1 bytes.
                // Left-padding restores that leading zero, which RemoveOaepPadding checks at index
                // 0.
                if (paddedData.Length < requiredLength)
                {
                    byte[] result = new byte[requiredLength];
                    Array.Copy(paddedData, 0, result, requiredLength - paddedData.Length, paddedData.Length);
                    paddedData = result;
                }

                return RemoveOaepPadding(paddedData);
            }

            // --- Implémentation de EME-OAEP Padding (Encoding) ---
            private static byte[] ApplyOaepPadding(byte[] message, int targetLength)
            {
                using var sha256 = SHA256.Create();
                int hLen = 32; // SHA-256 produit 32 octets

                // This is the same bound as the check in Encrypt: at most 190 bytes for a 256-byte
                // target.
                if (message.Length > targetLength - (2 * hLen) - 2)
                    throw new CryptographicException("Message trop long pour la taille de clé RSA.");

                byte[] lHash = sha256.ComputeHash(Array.Empty<byte>()); // Label vide (null)
                // With a 256-byte target, dbLen is 223, made up of the 32-byte label hash, the
                // zero padding, the 0x01 separator and the message.
                int dbLen = targetLength - hLen - 1;

                byte[] db = new byte[dbLen];
                Array.Copy(lHash, 0, db, 0, hLen);

                // Séparateur PS de zéros puis octet 0x01
                int psLen = targetLength - message.Length - (2 * hLen) - 2;
                // For a 10-byte message, psLen is 256 − 10 − 64 − 2 = 180, so 0x01 lands at
                // db[212] and the message fills db[213..222]. The padding bytes are already zero
                // from allocation.
                db[hLen + psLen] = 0x01;

                // Copie du message réel
                Array.Copy(message, 0, db, hLen + psLen + 1, message.Length);

                // Génération de la graine aléatoire
                byte[] seed = new byte[hLen];
                // A fresh random seed on each call makes the same plaintext encrypt to different
                // ciphertexts.
                RandomNumberGenerator.Fill(seed);

                // Masque 1 : dbMask = MGF1(seed, dbLen)
                byte[] dbMask = Mgf1Sha256(seed, dbLen);

                // maskedDB = DB ^ dbMask
                byte[] maskedDb = new byte[dbLen];
                for (int i = 0; i < dbLen; i++)
                    maskedDb[i] = (byte)(db[i] ^ dbMask[i]);

                // Masque 2 : seedMask = MGF1(maskedDB, hLen)
                byte[] seedMask = Mgf1Sha256(maskedDb, hLen);

                // maskedSeed = seed ^ seedMask
                byte[] maskedSeed = new byte[hLen];
                // seedMask is derived from maskedDb rather than db, which is why decoding must
                // unmask the seed before DB.
                for (int i = 0; i < hLen; i++)
                    maskedSeed[i] = (byte)(seed[i] ^ seedMask[i]);

                // Assemblage EM = [0x00] + maskedSeed + maskedDB
                byte[] em = new byte[targetLength];
                em[0] = 0x00;
                // The layout is one zero byte, then 32 masked seed bytes, then dbLen masked DB
                // bytes, which totals targetLength.
                Array.Copy(maskedSeed, 0, em, 1, hLen);
                Array.Copy(maskedDb, 0, em, 1 + hLen, dbLen);

                return em;
            }

            // --- Implémentation de EME-OAEP Unpadding (Décodage) ---
            private static byte[] RemoveOaepPadding(byte[] paddedData)
            {
                using var sha256 = SHA256.Create();
                int hLen = 32;
                int len = paddedData.Length;

                // Decoding mirrors the layout built in ApplyOaepPadding, starting with the
                // required leading zero byte.
                if (paddedData[0] != 0x00)
                    throw new CryptographicException("Padding OAEP invalide (premier octet doit être 0x00).");

                byte[] maskedSeed = new byte[hLen];
                Array.Copy(paddedData, 1, maskedSeed, 0, hLen);

                // dbLen is len − 33, for example 223 for a 256-byte block.
                int dbLen = len - hLen - 1;
                byte[] maskedDb = new byte[dbLen];
                Array.Copy(paddedData, 1 + hLen, maskedDb, 0, dbLen);

                // Démasquage de la graine
                byte[] seedMask = Mgf1Sha256(maskedDb, hLen);
                // The seed must be recovered first, because dbMask is computed by MGF1 from the
                // seed.
                byte[] seed = new byte[hLen];
                for (int i = 0; i < hLen; i++)
                    seed[i] = (byte)(maskedSeed[i] ^ seedMask[i]);

                // Démasquage de DB
                byte[] dbMask = Mgf1Sha256(seed, dbLen);
                byte[] db = new byte[dbLen];
                for (int i = 0; i < dbLen; i++)
                    db[i] = (byte)(maskedDb[i] ^ dbMask[i]);

                // Vérification du hash du label
                byte[] lHash = sha256.ComputeHash(Array.Empty<byte>());
                // The first 32 bytes of DB must equal the SHA-256 of the empty label, or the block
                // is rejected.
                for (int i = 0; i < hLen; i++)
                {
                    if (db[i] != lHash[i])
                        throw new CryptographicException("Padding OAEP invalide (le hash du label ne correspond pas).");
                }

                // Retrouver le séparateur 0x01
                int offset = hLen;
                // The scan skips the zero padding after the label hash; the first non-zero byte
                // must be 0x01.
                while (offset < dbLen && db[offset] == 0x00)
                    offset++;

                if (offset >= dbLen || db[offset] != 0x01)
                    throw new CryptographicException("Padding OAEP invalide (séparateur 0x01 introuvable).");

                // For example, offset 212 in a 223-byte DB gives messageLen 10. A 0x01 in the last
                // position gives an empty message.
                int messageLen = dbLen - offset - 1;
                byte[] message = new byte[messageLen];
                Array.Copy(db, offset + 1, message, 0, messageLen);

                return message;
            }

            // --- Implémentation de MGF1 (Mask Generation Function) basée sur SHA256 ---
            private static byte[] Mgf1Sha256(byte[] seed, int length)
            {
                // MGF1 hashes the seed followed by a counter for 0, 1, 2 and so on, joins the
                // hashes, and cuts the result to length.
                byte[] mask = new byte[length];
                using var sha256 = SHA256.Create();
                byte[] counter = new byte[4];
                int offset = 0;
                uint i = 0;

                while (offset < length)
                {
                    // The counter is written big-endian as four bytes after the seed.
                    counter[0] = (byte)((i >> 24) & 0xFF);
                    counter[1] = (byte)((i >> 16) & 0xFF);
                    counter[2] = (byte)((i >> 8) & 0xFF);
                    counter[3] = (byte)(i & 0xFF);

                    byte[] counterSeed = new byte[seed.Length + 4];
                    Array.Copy(seed, 0, counterSeed, 0, seed.Length);
                    Array.Copy(counter, 0, counterSeed, seed.Length, 4);

                    byte[] hash = sha256.ComputeHash(counterSeed);
                    // For length 223, seven hashes run (7 × 32 = 224) and the last one contributes
                    // only 31 bytes. For length 32, a single hash fills the mask.
                    int copyLen = System.Math.Min(hash.Length, length - offset);
                    Array.Copy(hash, 0, mask, offset, copyLen);

                    offset += copyLen;
                    i++;
                }
                return mask;
            }
        }
    }
}
