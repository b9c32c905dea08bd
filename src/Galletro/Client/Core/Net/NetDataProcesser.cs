/*
 * Turns a raw socket byte stream into typed messages and hands them to Dispatcher. OnReciveData
 * splits the stream into frames ended by the byte pair 0xee 0xee, where 0xee 0x00 stands for a
 * single 0xee data byte, and passes each complete frame to OnMessage. OnMessage maps the first
 * byte through the translate table to a real protocol id and a compressed flag, then decompresses
 * with QuickLZ when flagged. It re-splits protocol 80 frames into inner frames and can rewrite
 * some messages through the simple-protocol converters. A factory-made message then loads the
 * frame and is dispatched with NetID. Partial-frame state is kept across calls in instance fields,
 * and CleanUp drops it.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core.Net
{
    public class NetDataProcesser : INetDataProcesser
    {
        /// <summary>
        /// Number of bytes of the current partial frame held in m_RecvBuf; kept across OnReciveData
        /// calls so a frame may span several reads.
        /// </summary>
        int m_nRecvCount = 0;
        /// <summary>
        /// Previous input byte, needed to spot the 0xee 0xee terminator and the 0xee 0x00 escape
        /// when the two bytes arrive in different reads.
        /// </summary>
        byte m_nRecvPrior = 0;
        byte[] m_RecvBuf;

        /// <summary>
        /// Shared scratch buffer the simple-protocol converters write into; the next converted
        /// message overwrites it, so rewritten data is only valid during the current OnMessage
        /// call.
        /// </summary>
        byte[] m_pBuffer_SP = new byte[262144];
        /// <summary>
        /// Holds one inner frame at a time while a protocol 80 batch is split; inner frames longer
        /// than this are cut off.
        /// </summary>
        byte[] m_pBuffer_Batch = new byte[2621440];

        bool m_bSimpleProtocal = false;
        IMessageFactory m_msgFactory = null;

        public NetDataProcesser(int nDataSize, IMessageFactory msgFactory)
        {
            // Initial capacity is twice nDataSize; OnReciveData grows it by 1024 bytes whenever a
            // frame outgrows it.
            m_RecvBuf = new byte[nDataSize << 1];
            m_msgFactory = msgFactory;

            // Each entry maps a wire id to the id given to the factory and says whether the
            // payload is QuickLZ-compressed. For example, wire id 71 becomes id 4 after
            // decompression, while 6 maps to itself uncompressed and is later dropped in
            // OnMessage.
            AddTraslateMessage(80, 80, true);
            AddTraslateMessage(6, 6, false);
            AddTraslateMessage(71, 4, true);
            AddTraslateMessage(70, 9, true);
            AddTraslateMessage(69, 10, true);
            AddTraslateMessage(39, 30, true);
            AddTraslateMessage(40, 13, true);
            AddTraslateMessage(41, 17, true);
            AddTraslateMessage(42, 24, true);
            AddTraslateMessage(44, 33, true);
            AddTraslateMessage(57, 56, true);
            AddTraslateMessage(46, 45, true);
            AddTraslateMessage(48, 47, true);
            AddTraslateMessage(75, 72, true);
            AddTraslateMessage(76, 73, true);
            AddTraslateMessage(77, 74, true);
        }

        /// <summary>
        /// OnMessage calls this for every parsed message; if it is null the call throws inside
        /// OnMessage's try and is logged as a handling error.
        /// </summary>
        public INetMessageDispatcher Dispatcher
        {
            get;
            set;
        }

        /// <summary>
        /// Passed unchanged with each dispatched message.
        /// </summary>
        public int NetID
        {
            get;
            set;
        }

        /// <summary>
        /// Wire id to translation; ids without an entry pass through TranslateMessage unchanged and
        /// uncompressed.
        /// </summary>
        private Dictionary<int, TranslateProtocolInfo> m_dictTranslates = new Dictionary<int, TranslateProtocolInfo>();
        private class TranslateProtocolInfo
        {
            public int RealID;          // 真正协议ID
            public Boolean Compressed;  // 是否压缩
        }

        public void AddTraslateMessage(int nMsgId, int nRealId, bool bCompressed)
        {
            TranslateProtocolInfo info = null;
            // Adding an id that is already present overwrites its entry instead of throwing.
            if (!m_dictTranslates.TryGetValue(nMsgId, out info))
            {
                info = new TranslateProtocolInfo();
                m_dictTranslates.Add(nMsgId, info);
            }

            info.RealID = nRealId;
            info.Compressed = bCompressed;
        }
        /// <summary>
        /// Returns the id to hand to the factory and sets bCompressed from the table entry.
        /// </summary>
        public int TranslateMessage(int nMsgId, ref bool bCompressed)
        {
            TranslateProtocolInfo info = null;
            if (m_dictTranslates.TryGetValue(nMsgId, out info))
            {
                bCompressed = info.Compressed;
                return info.RealID;
            }

            // Unknown ids fall through: id 12, for example, returns 12 with bCompressed false.
            bCompressed = false;
            return nMsgId;
        }


        /// <summary>
        /// When set, OnMessage runs InnerSimpleProtocal on each message after decompression and
        /// batch handling and before parsing.
        /// </summary>
        public void SetSimpleProtocol(bool bUseSampleProtocol)
        {
            m_bSimpleProtocal = bUseSampleProtocol;
        }

        public bool IsUseSimpleProtocol()
        {
            return m_bSimpleProtocal;
        }


        public void OnReciveData(byte[] data, int offset, int nLen)
        {
            int nLast = offset + nLen;
            for (int i = offset; i < nLast; i++)
            {
                // Second 0xee of a terminator: the first 0xee was already stored as data, so the
                // count is decremented to drop it. Example: input 41 ee 00 42 ee ee stores 41 ee
                // 42 ee and then trims to the 3-byte frame 41 ee 42.
                if (data[i] == (byte)0xee && m_nRecvPrior == (byte)0xee)
                {
                    m_nRecvCount--;
                    if (m_nRecvCount > 0)
                    {
                        OnMessage(m_RecvBuf, m_nRecvCount);
                    }
                    else
                    {
                        // A bare 0xee 0xee yields a zero-length frame, which is logged instead of
                        // dispatched.
                        SysEventLog logEvent = TEventsPool<SysEventLog>.Instance().Create();

                        logEvent.LogString = "recv empty message";
                        logEvent.LogType = 4;
                        Events<SysEventLog>.Fire(logEvent);
                        TEventsPool<SysEventLog>.Instance().Destory(logEvent);
                    }
                    // Resetting the previous byte keeps a following 0xee from pairing with this
                    // terminator's second byte.
                    m_nRecvPrior = 0;
                    m_nRecvCount = 0;
                    m_nRecvPrior = 0;
                }
                else
                {
                    // A 0x00 right after 0xee is the escape byte and is skipped, leaving the
                    // stored 0xee as data.
                    if (!(data[i] == (byte)0x00 && m_nRecvPrior == (byte)0xee))
                    {
                        if (m_nRecvCount < m_RecvBuf.Length)
                        {
                            m_RecvBuf[m_nRecvCount++] = data[i];
                        }
                        else
                        {
                            // The frame outgrew the buffer: its contents are copied into a buffer
                            // 1024 bytes larger and the byte is stored there, so no byte of the
                            // frame is lost; the growth is logged.
                            byte[] pTempBuffer = new byte[m_RecvBuf.Length + 1024];

                            Array.Copy(m_RecvBuf, pTempBuffer, m_RecvBuf.Length);
                            m_RecvBuf = null;
                            m_RecvBuf = pTempBuffer;
                            m_RecvBuf[m_nRecvCount++] = data[i];
                            pTempBuffer = null;

                            SysEventLog logEvent = TEventsPool<SysEventLog>.Instance().Create();

                            logEvent.LogString = string.Format("socket inc buffer(size:{0}).", m_RecvBuf.Length);
                            logEvent.LogType = 4;
                            Events<SysEventLog>.Fire(logEvent);
                            TEventsPool<SysEventLog>.Instance().Destory(logEvent);
                        }
                    }

                    // Recorded even for skipped escape bytes, so 0xee 0x00 0xee is not read as a
                    // terminator.
                    m_nRecvPrior = data[i];
                }
            }
        }

        public void CleanUp()
        {
            // Drops any partial frame; the buffer keeps its current, possibly grown, size.
            m_nRecvCount = 0x0;
            m_nRecvPrior = 0x0;
        }

        /// <summary>
        /// data may be m_RecvBuf or m_pBuffer_Batch and can be longer than size; only the first
        /// size bytes belong to the frame.
        /// </summary>
        void OnMessage(byte[] data, int size)
        {
            if (data.Length == 0 || size == 0)
            {
                SysEventNetErrMessage netErrLog = TEventsPool<SysEventNetErrMessage>.Instance().Create();
                netErrLog.Msg = "[NetDataProcesser.OnMessage]recv data is zero";
                Events<SysEventNetErrMessage>.Fire(netErrLog);
                TEventsPool<SysEventNetErrMessage>.Instance().Destory(netErrLog);
                return;
            }

            // The first byte is the wire id and is translated before any other check, so the
            // comparisons with 6 and 80 below use translated ids.
            int protocolid = data[0];
            bool compressed = false;
            protocolid = TranslateMessage(protocolid, ref compressed);

            // Frames whose id translates to 6 end here without being parsed or dispatched.
            if (protocolid == 6)
            {
                return;
            }
            
            // decompress protocal
            if (compressed)
            {
                try
                {
                    // Decompressed sizes above 65534 are rejected and logged before any
                    // decompression work is done.
                    int nsizeD = QuickLZ.sizeDecompressed(data);
                    if (nsizeD > 65534)
                    {
                        SysEventNetErrMessage netErrLog = TEventsPool<SysEventNetErrMessage>.Instance().Create();
                        netErrLog.Msg = "[NetDataProcesser.OnMessage]decompress size error" + protocolid + "_" + (GlobalServerMsg)data[0];
                        Events<SysEventNetErrMessage>.Fire(netErrLog);
                        TEventsPool<SysEventNetErrMessage>.Instance().Destory(netErrLog);
                        return;
                    }

                    // data now refers to the array returned by QuickLZ.decompress. Its first byte
                    // is overwritten with the translated id, and size becomes the decompressed
                    // size plus one.
                    data = QuickLZ.decompress(data);

                    data[0] = Convert.ToByte(protocolid);
                    size = nsizeD + 1;
                }
                catch (Exception e)
                {
                    // Any decompression exception drops the frame after logging the protocol id
                    // and the exception message.
                    SysEventNetErrMessage netErrLog = TEventsPool<SysEventNetErrMessage>.Instance().Create();
                    netErrLog.Msg = string.Format("[NetDataProcesser.OnMessage]decompress exception(protocolid:{0}):{1}", protocolid, e.Message);
                    Events<SysEventNetErrMessage>.Fire(netErrLog);
                    TEventsPool<SysEventNetErrMessage>.Instance().Destory(netErrLog);
                    return;        

                }
            }

            // do batch process
            if (protocolid == 80)
            {
                // A translated id of 80 marks a batch. The bytes after the id are split with the
                // same 0xee framing as OnReciveData, and each inner frame goes back through
                // OnMessage, so it is translated, decompressed and parsed on its own. Wire id 80
                // is registered as compressed, so the whole batch is decompressed before this
                // split.
                byte nPrior = 0;
                int nBatchSize = 0;
                for (int i = 1; i < size; i++)
                {
                    if (data[i] == (byte)0xee && nPrior == (byte)0xee)
                    {
                        nBatchSize--;
                        if (nBatchSize > 0)
                        {
                            // Each inner frame is fully processed by this recursive call before
                            // the next one is copied, which is why a single shared batch buffer is
                            // enough.
                            OnMessage(m_pBuffer_Batch, nBatchSize);
                        }

                        nPrior = 0;
                        nBatchSize = 0;
                    }
                    else
                    {
                        if (!(data[i] == (byte)0x00 && nPrior == (byte)0xee))
                        {
                            // Bytes beyond the batch buffer's end are dropped without a log.
                            if (nBatchSize < m_pBuffer_Batch.Length)
                            {
                                m_pBuffer_Batch[nBatchSize++] = data[i];
                            }
                        }

                        nPrior = data[i];
                    }
                }

                // The batch frame itself is never parsed as a message.
                return;
            }

            // By this point byte 0 holds the translated id on every path, which is what
            // InnerSimpleProtocal switches on.
            if (IsUseSimpleProtocol())
            {
                size = InnerSimpleProtocal(ref data, size);
            }

            try
            {
                // The factory gets the translated id; a null result is logged at level 4 and
                // nothing is dispatched.
                IMessage msg = m_msgFactory.CreateMessage(protocolid);
                if (msg != null)
                {
                    LoadArchive la = LoadArchive.Load(data, 1, size);
                    if (msg.Load(la))
                    {
                        Dispatcher.OnMessage(NetID, protocolid, msg);
                    }
                    else
                    {
                        SysLogHelper.OnLog(2, string.Format("parse message failed(id:{0})", protocolid));
                    }

                    // Destroyed through the factory after dispatch whether or not loading
                    // succeeded, so handlers must not hold on to msg after Dispatcher.OnMessage
                    // returns.
                    m_msgFactory.DestoryMessage(msg);
                }
                else
                {
                    SysLogHelper.OnLog(4, string.Format("create message failed(id:{0})", protocolid));
                }
            }
            catch (Exception ex)
            {
                // Exceptions from creating, loading or dispatching are logged and the frame is
                // dropped; OnReciveData carries on with the next bytes.
                SysLogHelper.OnLog(1, string.Format("handle net message error. exception:{0}", ex.ToString()));
            }
        }
        /// <summary>
        /// Rewrites messages whose byte 0 is one of seven GlobalServerMsg ids into a wider layout
        /// and returns the new length; all other ids, and empty input, pass through unchanged.
        /// </summary>
        private int InnerSimpleProtocal(ref byte[] data, int len)
        {
            if (data.Length == 0 || len == 0)
            {
                return len;
            }

            GlobalServerMsg serverMsg = (GlobalServerMsg)data[0];
            switch (serverMsg)
            {
                case GlobalServerMsg.SERVER_OBJECT_PROPERTY:
                    len = proc_server_object_property(ref data, len);
                    break;
                case GlobalServerMsg.SERVER_RECORD_GRID:
                    len = proc_server_record_grid(ref data, len);
                    break;
                case GlobalServerMsg.SERVER_RECORD_ADDROW:
                    len = proc_server_record_addrow(ref data, len);
                    break;
                case GlobalServerMsg.SERVER_RECORD_DELROW:
                    len = proc_server_record_delrow(ref data, len);
                    break;
                case GlobalServerMsg.SERVER_LOCATION:
                    len = proc_server_location(ref data, len);
                    break;
                case GlobalServerMsg.SERVER_MOVING:
                    len = proc_server_moving(ref data, len);
                    break;
                case GlobalServerMsg.SERVER_ALL_DEST:
                    len = proc_server_all_dest(ref data, len);
                    break;
            }

            return len;
        }
        /// <summary>
        /// Inserts one byte at index 1: original bytes 1 to len-1 move up by one, so the 16-bit
        /// value at original offset 9 lands at offsets 10 to 11. Bits 14 to 15 are taken out with
        /// BitUtils.RemoveBit and the returned value goes into byte 1. The index left after that
        /// ref call is written back to offsets 10 to 11. Example: len 20 comes back as 21.
        /// </summary>
        private int proc_server_object_property(ref byte[] data, int len)
        {
            byte[] buf = null;
            // Messages shorter than the shared scratch buffer reuse it; otherwise a new array is
            // created.
            if (len >= m_pBuffer_SP.Length)
            {
                buf = new byte[len];
            }
            else
            {
                buf = m_pBuffer_SP;
            }

            // copy protocol id
            buf[0] = data[0];
            // move remainder protocol buffer
            Array.Copy(data, 1, buf, 2, len - 1);
            // parse & update datatype
            UInt16 nPropIndex = BitConverter.ToUInt16(buf, 10);
            UInt16 nDataType = BitUtils.RemoveBit(ref nPropIndex, 14, 15);
            buf[1] = (byte)nDataType;
            {
                byte[] nIndex = BitConverter.GetBytes(nPropIndex);
                buf[10] = nIndex[0];
                buf[11] = nIndex[1];
            }

            data = buf;
            return len + 1;
        }
        /// <summary>
        /// Inserts three bytes. Byte 1 gets the value from bits 14 to 15, byte 10 the value from
        /// bits 6 to 13, and byte 11 a zero. Original bytes 1 to 8 shift to 2 to 9, and bytes from
        /// 9 onward shift to 12 onward. The remaining index bits are written to offsets 12 to 13,
        /// so len 20 comes back as 23.
        /// </summary>
        private int proc_server_record_grid(ref byte[] data, int len)
        {
            byte[] buf = null;
            if (len >= m_pBuffer_SP.Length)
            {
                buf = new byte[len];
            }
            else
            {
                buf = m_pBuffer_SP;
            }

            buf[0] = data[0];
            Array.Copy(data, 1, buf, 2, 8);
            // move remainder protocol buffer
            Array.Copy(data, 9, buf, 12, len - 9);
            // parse & update datatype
            UInt16 nPropIndex = BitConverter.ToUInt16(buf, 12);
            UInt16 nDataType = BitUtils.RemoveBit(ref nPropIndex, 14, 15);
            UInt16 nCol = BitUtils.RemoveBit(ref nPropIndex, 6, 13);
            buf[1] = (byte)nDataType;
            buf[10] = (byte)nCol;
            buf[11] = (byte)(0);
            {
                byte[] nIndex = BitConverter.GetBytes(nPropIndex);
                buf[12] = nIndex[0];
                buf[13] = nIndex[1];
            }

            data = buf;
            return len + 3;
        }
        /// <summary>
        /// Same one-byte insert as proc_server_object_property, except the value moved into byte 1
        /// comes from bits 12 to 15.
        /// </summary>
        private int proc_server_record_addrow(ref byte[] data, int len)
        {
            byte[] buf = null;
            if (len >= m_pBuffer_SP.Length)
            {
                buf = new byte[len];
            }
            else
            {
                buf = m_pBuffer_SP;
            }

            // copy protocol id
            buf[0] = data[0];
            // move remainder protocol buffer
            Array.Copy(data, 1, buf, 2, len - 1);
            // parse & update datatype
            UInt16 nPropIndex = BitConverter.ToUInt16(buf, 10);
            UInt16 nDataType = BitUtils.RemoveBit(ref nPropIndex, 12, 15);
            buf[1] = (byte)nDataType;
            {
                byte[] nIndex = BitConverter.GetBytes(nPropIndex);
                buf[10] = nIndex[0];
                buf[11] = nIndex[1];
            }

            data = buf;
            return len + 1;
        }
        /// <summary>
        /// Identical handling to proc_server_record_addrow, with bits 12 to 15 moved into byte 1.
        /// </summary>
        private int proc_server_record_delrow(ref byte[] data, int len)
        {
            byte[] buf = null;
            if (len >= m_pBuffer_SP.Length)
            {
                buf = new byte[len];
            }
            else
            {
                buf = m_pBuffer_SP;
            }

            // copy protocol id
            buf[0] = data[0];
            // move remainder protocol buffer
            Array.Copy(data, 1, buf, 2, len - 1);
            // parse & update datatype
            UInt16 nPropIndex = BitConverter.ToUInt16(buf, 10);
            UInt16 nDataType = BitUtils.RemoveBit(ref nPropIndex, 12, 15);
            buf[1] = (byte)nDataType;
            {
                byte[] nIndex = BitConverter.GetBytes(nPropIndex);
                buf[10] = nIndex[0];
                buf[11] = nIndex[1];
            }

            data = buf;
            return len + 1;
        }


        /// <summary>
        /// Frames under 16 bytes are returned unchanged. Otherwise the leading byte and object id
        /// are copied through, and each of four Int16 values is written as a float divided by 100,
        /// so 1234 becomes 12.34f. The result lives in m_pBuffer_SP, and the writer's offset
        /// becomes the new length.
        /// </summary>
        int proc_server_location(ref byte[] data, int len)
        {
            if (len < 16)
            {
                return len;
            }

            LoadArchive rStream = LoadArchive.Load(data, len);
            StoreArchive wStream = StoreArchive.Load(m_pBuffer_SP, 0x1000);

            uint flag = 0;
            rStream.ReadUInt8(ref flag);
            wStream.WriteUInt8(flag);

            ObjectID objectid = ObjectID.zero;
            rStream.ReadObject(ref objectid);
            wStream.WriteObject(objectid);

            int nX = 0;
            rStream.ReadInt16(ref nX);
            wStream.WriteFloat(nX / 100.0f);

            int nY = 0;
            rStream.ReadInt16(ref nY);
            wStream.WriteFloat(nY / 100.0f);

            int nZ = 0;
            rStream.ReadInt16(ref nZ);
            wStream.WriteFloat(nZ / 100.0f);

            int nO = 0;
            rStream.ReadInt16(ref nO);
            wStream.WriteFloat(nO / 100.0f);

            data = wStream.GetData();

            return wStream.GetOffset();
        }

        /// <summary>
        /// Same conversion as proc_server_location, applied to eight Int16 values (source, then
        /// destination); -250 becomes -2.5f, and the trailing Int32 is copied as is. Frames under
        /// 28 bytes are returned unchanged.
        /// </summary>
        int proc_server_moving(ref byte[] data, int len)
        {
            if (len < 28)
            {
                return len;
            }

            LoadArchive rStream = LoadArchive.Load(data, len);
            StoreArchive wStream = StoreArchive.Load(m_pBuffer_SP, 0x1000);

            uint flag = 0;
            rStream.ReadUInt8(ref flag);
            wStream.WriteUInt8(flag);

            ObjectID objectid = ObjectID.zero;
            rStream.ReadObject(ref objectid);
            wStream.WriteObject(objectid);

            int nSourceX = 0;
            rStream.ReadInt16(ref nSourceX);
            wStream.WriteFloat(nSourceX / 100.0f);

            int nSourceY = 0;
            rStream.ReadInt16(ref nSourceY);
            wStream.WriteFloat(nSourceY / 100.0f);

            int nSourceZ = 0;
            rStream.ReadInt16(ref nSourceZ);
            wStream.WriteFloat(nSourceZ / 100.0f);

            int nSourceO = 0;
            rStream.ReadInt16(ref nSourceO);
            wStream.WriteFloat(nSourceO / 100.0f);

            int nDestinationX = 0;
            rStream.ReadInt16(ref nDestinationX);
            wStream.WriteFloat(nDestinationX / 100.0f);

            int nDestinationY = 0;
            rStream.ReadInt16(ref nDestinationY);
            wStream.WriteFloat(nDestinationY / 100.0f);

            int nDestinationZ = 0;
            rStream.ReadInt16(ref nDestinationZ);
            wStream.WriteFloat(nDestinationZ / 100.0f);

            int nDestinationO = 0;
            rStream.ReadInt16(ref nDestinationO);
            wStream.WriteFloat(nDestinationO / 100.0f);

            int nMoveSpeed = 0;
            rStream.ReadInt32(ref nMoveSpeed);
            wStream.WriteInt32(nMoveSpeed);

            data = wStream.GetData();

            return wStream.GetOffset();
        }

        /// <summary>
        /// Reads a UInt16 count and converts that many entries, each laid out like the body of
        /// proc_server_moving after its leading byte.
        /// </summary>
        int proc_server_all_dest(ref byte[] data, int len)
        {
            LoadArchive rStream = LoadArchive.Load(data, len);
            StoreArchive wStream = StoreArchive.Load(m_pBuffer_SP, 0x1000);

            uint flag = 0;
            rStream.ReadUInt8(ref flag);
            wStream.WriteUInt8(flag);

            uint nCount = 0;
            rStream.ReadUInt16(ref nCount);
            wStream.WriteUInt16(nCount);

            // Counts above 256 are logged, and data and len are returned as received, so the
            // message is parsed in its original layout.
            if (nCount > 256)
            {
                SysLogHelper.OnLog(32, "proc server mutil object count greater 50 ");
                return len;
            }

            for (int i = 0; i < nCount; i++)
            {
                ObjectID objectid = ObjectID.zero;
                rStream.ReadObject(ref objectid);
                wStream.WriteObject(objectid);

                int nSourceX = 0;
                rStream.ReadInt16(ref nSourceX);
                wStream.WriteFloat(nSourceX / 100.0f);

                int nSourceY = 0;
                rStream.ReadInt16(ref nSourceY);
                wStream.WriteFloat(nSourceY / 100.0f);

                int nSourceZ = 0;
                rStream.ReadInt16(ref nSourceZ);
                wStream.WriteFloat(nSourceZ / 100.0f);

                int nSourceO = 0;
                rStream.ReadInt16(ref nSourceO);
                wStream.WriteFloat(nSourceO / 100.0f);

                int nDestinationX = 0;
                rStream.ReadInt16(ref nDestinationX);
                wStream.WriteFloat(nDestinationX / 100.0f);

                int nDestinationY = 0;
                rStream.ReadInt16(ref nDestinationY);
                wStream.WriteFloat(nDestinationY / 100.0f);

                int nDestinationZ = 0;
                rStream.ReadInt16(ref nDestinationZ);
                wStream.WriteFloat(nDestinationZ / 100.0f);

                int nDestinationO = 0;
                rStream.ReadInt16(ref nDestinationO);
                wStream.WriteFloat(nDestinationO / 100.0f);

                int nMoveSpeed = 0;
                rStream.ReadInt32(ref nMoveSpeed);
                wStream.WriteInt32(nMoveSpeed);
            }

            data = wStream.GetData();

            return wStream.GetOffset();
        }

    }
}
