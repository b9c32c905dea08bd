/*
 * Builds the 16-byte verify blocks and encoded account strings that outgoing messages carry, using
 * process-wide static state. SetVerifyUse switches the feature, SetEncode stores the key material,
 * and each Get*Verify call funnels into Fill, which hashes a message-specific text together with
 * that stored state. Because the state is static and shared, SetEncode has to run before blocks
 * are built for its key to be part of them.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Galletro.Client.Core
{
    /// <summary>
    /// Verify blocks of Login, ChooseRole, Select and Custom, and account encoding. Off until the
    /// server's MsgVersion asks for it (MsgEncoder != 0): then every block is 16 zero bytes and the
    /// account and password go out as plain strings. On, a block is the MD5 of the message fields
    /// and of the key the server gave with SetEncode; account and password go out as UTF-8 user data.
    /// </summary>
    public static class fxVerify
    {
        const int VERSION = 0x300;

        static bool ms_bUse;
        public static byte[] mbtInfo = new byte[32];
        public static int miAddress;
        static int ms_nDynamicKey;
        static int ms_nEncodeId;
        static byte[] ms_btCond = new byte[16];

        public static void SetVerifyUse(bool use)
        {
            ms_bUse = use;
        }

        public static int GetVersion()
        {
            return VERSION;
        }

        public static void SetEncode(byte[] info, int dynamicKey, int encodeId, int address, byte[] cond, byte[] data)
        {
            // Fresh arrays on every call: shorter info or cond is zero-padded, longer is cut to 32
            // or 16 bytes, and null leaves the whole array zero.
            mbtInfo = new byte[32];
            if (info != null)
                Array.Copy(info, mbtInfo, Math.Min(info.Length, 32));
            ms_nDynamicKey = dynamicKey;
            ms_nEncodeId = encodeId;
            miAddress = address;
            ms_btCond = new byte[16];
            if (cond != null)
                Array.Copy(cond, ms_btCond, Math.Min(cond.Length, 16));
        }

        static void Fill(ref byte[] verify, string text, byte[] data = null, int size = 0)
        {
            // A null or too-short buffer is replaced, which is why verify is passed by ref; a
            // longer one keeps its bytes past index 15.
            if (verify == null || verify.Length < 16)
                verify = new byte[16];
            if (!ms_bUse)
            {
                Array.Clear(verify, 0, 16);
                return;
            }
            using (MD5 md5 = MD5.Create())
            {
                // The hashed input is text, then "|dynamicKey|encodeId|", then the 16 cond bytes,
                // then data; e.g. GetSelectVerify(1, 2, 3, 4) hashes "select|1|2|3|4|" followed by
                // the key, the encode id and cond.
                byte[] head = Encoding.UTF8.GetBytes(text + "|" + ms_nDynamicKey + "|" + ms_nEncodeId + "|");
                md5.TransformBlock(head, 0, head.Length, null, 0);
                md5.TransformBlock(ms_btCond, 0, ms_btCond.Length, null, 0);
                // size is capped at data.Length, so an oversized size hashes only the bytes that
                // exist.
                md5.TransformFinalBlock(data ?? new byte[0], 0, data == null ? 0 : Math.Min(size, data.Length));
                Array.Copy(md5.Hash, verify, 16);
            }
        }

        public static void GetLoginVerify(ref byte[] verify)
        {
            Fill(ref verify, "login|" + VERSION);
        }

        public static void GetRetEncodeVerify(ref byte[] verify)
        {
            // Unlike the other blocks, this one also hashes all 32 bytes of mbtInfo after the
            // address text.
            Fill(ref verify, "retencode|" + miAddress, mbtInfo, mbtInfo.Length);
        }

        public static void GetChooseRoleVerify(string roleName, ref byte[] verify)
        {
            Fill(ref verify, "chooserole|" + roleName);
        }

        public static void GetSelectVerify(int funcId, int serial, int index, int ident, ref byte[] verify)
        {
            Fill(ref verify, "select|" + funcId + "|" + serial + "|" + index + "|" + ident);
        }

        public static void GetCustomVerify(int msgIndex, int argCount, byte[] data, int size, ref byte[] verify)
        {
            Fill(ref verify, "custom|" + msgIndex + "|" + argCount, data, size);
        }

        static bool Encode(string text, ref byte[] result, ref int length)
        {
            // When off, result and length are left untouched and false is returned; a null text
            // encodes to zero bytes with length 0.
            if (!ms_bUse)
                return false;
            result = Encoding.UTF8.GetBytes(text ?? string.Empty);
            length = result.Length;
            return true;
        }

        public static bool EncodeAccount(string account, ref byte[] result, ref int length)
        {
            return Encode(account, ref result, ref length);
        }

        public static bool EncodePassword(string password, ref byte[] result, ref int length)
        {
            return Encode(password, ref result, ref length);
        }
    }
}
