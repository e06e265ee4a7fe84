/*
 * Encrypts and decrypts strings with RijndaelManaged under a fixed 32-byte key and 16-byte IV,
 * carrying the ciphertext as Base64 text. EncryptString turns ASCII bytes into Base64 ciphertext,
 * and DecryptString reverses this by rebuilding characters byte by byte. Each method first loads
 * the key into the shared static keyb, so keyb holds whatever the last call loaded.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class DataCrypter
{
    #region private key part

    private static byte[] keyb;

    /// <summary>
    /// The IV has sixteen bytes, matching the default 128-bit block size.
    /// </summary>
    private static byte[] ivb = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                           0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    private static byte[] Chiave = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                     0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                     0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                                     0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    /// <summary>
    /// Returns the Chiave array itself rather than a copy, and its 32 bytes give a 256-bit key.
    /// </summary>
    private static byte[] LoadKey()
    {
        var ff = new byte[32];

        return Chiave;
    }


    #endregion

    #region interface part

    public static string EncryptString(string src)
    {
        keyb = LoadKey();
        byte[] src1 = Encoding.ASCII.GetBytes(src.ToCharArray());
        byte[] dest1 = new byte[0];
        var ms = new MemoryStream();
        var rm = new RijndaelManaged();
        var cs = new CryptoStream(ms,
                                              rm.CreateEncryptor(keyb, ivb),
                                              CryptoStreamMode.Write);
        try
        {
            cs.Write(src1, 0, src1.Length);
            // Pads and writes the last block. With the default PKCS7 padding, a 5-character string
            // becomes 16 bytes, which is 24 Base64 characters.
            cs.FlushFinalBlock();

            dest1 = ms.ToArray();
        }
        finally
        {
            ms.Close();
            cs.Close();
        }
        return System.Convert.ToBase64String(dest1);
    }

    public static string DecryptString(string src)
    {
        // An empty string skips decryption and is returned unchanged.
        if (src != string.Empty)
        {
            keyb = LoadKey();

            byte[] src1 = System.Convert.FromBase64String(src);
            // The ciphertext length is an upper bound on the plaintext length, because padding
            // only adds bytes.
            byte[] dest1 = new byte[src1.Length];
            var rm = new RijndaelManaged();

            var ms = new MemoryStream(src1);

            var cs = new CryptoStream(ms,
                                                  rm.CreateDecryptor(keyb, ivb),
                                                  CryptoStreamMode.Read);

            try
            {
                cs.Read(dest1, 0, dest1.Length);
            }
            finally
            {
                ms.Close();
                cs.Close();
            }

            var sb1 = new StringBuilder();
            int i1;
            for (i1 = 0; i1 < dest1.Length; i1++)
            {
                // Each byte maps straight to a char, which undoes the ASCII encoding used when
                // encrypting.
                sb1.Append((char)dest1[i1]);
            }

            return sb1.ToString();
        }
        else
            return src;
    }

    #endregion
}
