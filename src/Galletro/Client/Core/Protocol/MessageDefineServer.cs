/*
 * Declares the messages the client receives, each tagged with a ServerMessage id and filled by
 * overriding Load, which reads fields in wire order and returns false as soon as a read fails.
 * ServerMsgFactory builds these by id, and MessageServerSetEncode implements IReleaseAble so a
 * parked instance drops its buffers.
 */
using System;
using Galletro.Client.Core.Util;


namespace Galletro.Client.Core.Protocol
{
    /// <summary>
    /// 客户端验证
    /// </summary>
    [ServerMessage(1, true)]
    public class MessageServerSetVerify : TMessageBase<MessageServerSetVerify>
    {
        /// <summary>
        /// 验证宽度
        /// </summary>
        public int Width = 0;
        /// <summary>
        /// 验证高度
        /// </summary>
        public int Height = 0;
        public override bool Load(LoadArchive ar)
        {
            // Each failed read returns at once, leaving later fields at their previous values.
            if (!ar.ReadInt32(ref Width))
                return false;
            if (!ar.ReadInt32(ref Height))
                return false;

            return true;
        }
    }

    /// <summary>
    ///设置编码
    /// </summary>
    [ServerMessage(2, true)]
    public class MessageServerSetEncode : TMessageBase<MessageServerSetEncode>, IReleaseAble
    {
        public byte[] Info;
        public int DynamicKey;
        public int EncodeId;
        public int Address;
        public byte[] Cond;
        public byte[] Data;



        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadUserDataNoLen(ref Info, 32))
                return false;
            if (!ar.ReadInt32(ref DynamicKey))
                return false;
            if (!ar.ReadInt32(ref EncodeId))
                return false;
            if (!ar.ReadInt32(ref Address))
                return false;
            if (!ar.ReadUserDataNoLen(ref Cond, 16))
                return false;
            // Peeks at the 4-byte length at the current offset with BitConverter, in machine byte
            // order, without advancing the archive.
            int nRemain = ar.GetLength() - ar.GetOffset();
            byte[] buffer = ar.GetData();
            if (buffer == null || nRemain < 4 || ar.GetOffset() < 0 || ar.GetOffset() + 4 > buffer.Length)
                return false;
            UInt32 nDataLen = BitConverter.ToUInt32(buffer, ar.GetOffset());
            // The length must fit in what remains; e.g. with 40 bytes left, any length up to 40
            // passes.
            if (nDataLen > (UInt32)nRemain)
                return false;

            // Since the offset was not advanced, this read begins at the length field, so Data
            // starts with those four bytes.
            if (!ar.ReadUserDataNoLen(ref Data, (int)nDataLen))
                return false;
            return true; 
        }

        /// <summary>
        /// ServerMsgFactory calls this before parking the instance, so a reused message starts
        /// without the earlier arrays.
        /// </summary>
        public void Release()
        {
            Info       = null;
            DynamicKey = 0;
            EncodeId   = 0;
            Address    = 0;
            Cond       = null;
            Data       = null;
        }
    }

    [ServerMessage(3, true)]
    public class MessageServerErrorCode : TMessageBase<MessageServerErrorCode>
    {
        public int ErrorCode;

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt32(ref ErrorCode))
                return false;

            return true;
        }
    }

    [ServerMessage(6, true)]
    public class MessageServerIdle : TMessageBase<MessageServerIdle>
    {
        public override bool Load(LoadArchive ar)
        {
            // No payload; the id alone signals idle.
            return true;
        }
    }

}
