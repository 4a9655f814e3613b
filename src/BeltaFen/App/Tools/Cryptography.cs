using System;
using System.Security.Cryptography;
using System.Text;

namespace BeltaFen.App.Tools
{
    /// <summary>
    /// AES (GCM) for the save slot: the key is the SHA-256 of the key string, and the output is
    /// Base64 of a fresh random IV, the authentication tag and the cipher text. Any string that
    /// is not such an output for the same key throws on DecryptString.
    /// </summary>
    public static class Cryptography
    {
        const int IvSize = 12;
        const int TagSize = 16;

        public static string EncryptString(string _text, string _key)
        {
            byte[] plain = Encoding.UTF8.GetBytes(_text);
            byte[] result = new byte[IvSize + TagSize + plain.Length];
            Span<byte> iv = result.AsSpan(0, IvSize);
            RandomNumberGenerator.Fill(iv);

            using (AesGcm aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(_key)), TagSize))
            {
                aes.Encrypt(iv, plain, result.AsSpan(IvSize + TagSize), result.AsSpan(IvSize, TagSize));
            }

            return Convert.ToBase64String(result);
        }

        public static string DecryptString(string _text, string _key)
        {
            byte[] data = Convert.FromBase64String(_text);

            if (data.Length < IvSize + TagSize)
            {
                throw new CryptographicException("Not an encrypted string");
            }

            byte[] plain = new byte[data.Length - IvSize - TagSize];

            using (AesGcm aes = new AesGcm(SHA256.HashData(Encoding.UTF8.GetBytes(_key)), TagSize))
            {
                aes.Decrypt(data.AsSpan(0, IvSize), data.AsSpan(IvSize + TagSize), data.AsSpan(IvSize, TagSize), plain);
            }

            return Encoding.UTF8.GetString(plain);
        }
    }
}
