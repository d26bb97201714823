/*
 * Holds a process-wide key and a fixed initialization vector shared by EncryptString and
 * DecryptString, which run AES over UTF-8 text and carry the result as Base64. The key is static
 * and can be replaced, so SetKey affects every later call from any caller, and text only decrypts
 * with the key that encrypted it. Also provides a self-inverse character mirror for printable
 * ASCII and an in-place transform of a byte payload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EldeLio.Utils
{
    public static class CryptUtils
    {
        private static byte[] m_cryptKey = Encoding.ASCII.GetBytes("REPLACE_WITH_32_CHAR_CRYPT_KEY__");
        private static readonly byte[] m_initVector = Encoding.ASCII.GetBytes("REPLACE_16CH_IV_");
        

        /// <summary>
        /// The array is stored as given, not copied, so later changes the caller makes to it alter
        /// the key. AES accepts 16, 24 or 32 byte keys; any other length fails when an encryptor or
        /// decryptor is created.
        /// </summary>
        public static void SetKey(byte[] cryptKey)
        {
            m_cryptKey = cryptKey;
        }

        public static byte[] GetKey()
        {
            return m_cryptKey;
        }

        public static string EncryptString(string clearText)
        {
            byte[] clearBytes = System.Text.Encoding.UTF8.GetBytes(clearText);
            // Rijndael with its 128-bit block, the default that SymmetricAlgorithm.Create() gave.
            SymmetricAlgorithm alg = Aes.Create();
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, alg.CreateEncryptor(m_cryptKey, m_initVector), CryptoStreamMode.Write);
            cs.Write(clearBytes, 0, clearBytes.Length);
            // Close flushes the final padded block into ms, so ToArray must come after it.
            cs.Close();
            string encryptedStr = System.Convert.ToBase64String(ms.ToArray());
            return encryptedStr;
        }

        /// <summary>
        /// Reverses EncryptString. On any exception, such as input that is not Base64 or was
        /// encrypted under another key, the input is returned unchanged, so text that was never
        /// encrypted comes back as it was.
        /// </summary>
        public static string DecryptString(string encryptedText)
        {
            try
            {
                byte[] encryptedBytes = Convert.FromBase64String(encryptedText);
                MemoryStream ms = new MemoryStream();
                // Rijndael with its 128-bit block, the default that SymmetricAlgorithm.Create() gave.
                SymmetricAlgorithm alg = Aes.Create();
                CryptoStream cs = new CryptoStream(ms, alg.CreateDecryptor(m_cryptKey, m_initVector), CryptoStreamMode.Write);
                cs.Write(encryptedBytes, 0, encryptedBytes.Length);
                // Close removes the padding; a wrong key or corrupt data typically fails here and
                // lands in the catch.
                cs.Close();
                string decryptedStr = System.Text.Encoding.UTF8.GetString(ms.ToArray());
                return decryptedStr;
            }
            catch(Exception ex)
            {
                return encryptedText;
            }
        }

        /// <summary>
        /// Maps each character c to 158 - c, which mirrors the range 32 to 126 onto itself: space
        /// becomes '~', and 'A' (65) becomes ']' (93). Applying it twice gives back the original
        /// text.
        /// </summary>
        public static string FlipEncrypt(string text)
        {
            StringBuilder builder = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                var byteVal = text[i];
                //note: 32 is the space char, 126 is the last printable ascii character
                char d = (char)(126 - (byteVal - 32));
                builder.Append(d);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Rewrites the payload in place from index 2 to the end; null input and payloads shorter
        /// than 12 bytes are left alone. Byte 8 is read as the key before the loop and written back
        /// afterwards, because the loop also rewrites index 8 when i is 6.
        /// </summary>
        public static void DecryptAdvDataPayload(IList<byte> bytes)
        {
            if (bytes == null)
                return;

            if (bytes.Count >= 12)
            {
                // Byte 1 is never touched by the loop, so the scheme it selects holds for the
                // whole pass.
                bool isLower32Enc = (bytes[1] > 127) ? true : false;

                //the initialization vector
                byte ndx = bytes[8];
                for (int i = 0; i < bytes.Count - 2; i++)
                {
                    byte aByte = bytes[2 + i];
                    if (isLower32Enc)
                    {
                        byte mod = (byte)(i + 7);
                        byte modByte = (byte)(mod ^ ndx);
                        // Arithmetic wraps modulo 256. For example, with ndx 0x10 and i 0, modByte
                        // is 7 XOR 0x10 = 0x17, so 23 is subtracted from the byte.
                        aByte = (byte)(aByte + i - modByte);
                    }
                    else
                    {
                        aByte ^= ndx;
                        // For example, with ndx 0x10 and i 0, 0x75 XOR 0x10 gives 0x65, and
                        // subtracting 85 leaves 0x10.
                        aByte -= (byte)(5 * (17 + i));
                    }
                    bytes[2 + i] = aByte;
                }

                //the ndx byte is the initialization vector
                bytes[8] = ndx;
            }

        }

    }
}
