/*
 * Declares the messages the client sends, each tagged with a ClientMessage id and serialised by
 * overriding Store, which writes its fields to a StoreArchive in a fixed order that the receiving
 * side must read in the same order. None override Load, so they keep the base version that returns
 * false. Three carry no payload and write nothing, so only their id tells them apart. Others
 * change layout with field values: an optional string, count-prefixed lists, or encoded
 * credentials with a plain-string fallback.
 */
using System;
using Galletro.Client.Core.Util;
using Galletro.Client.Core.Protocol;


namespace Galletro.Client.Core.Protocol
{
    /// <summary>
    ///返回加密串
    /// </summary>
    [ClientMessage(1, true)]
    public class MessageClientRetEncode : TMessageBase<MessageClientRetEncode>
    {
        public byte[] Info; //should 32Bytes
        public int Address;
        public byte[] Verify; //should 16Bytes


        /// <summary>
        /// Writes Info, Address and Verify back to back with no length prefixes, so the receiver
        /// depends on the fixed sizes noted on the fields.
        /// </summary>
        public override bool Store(StoreArchive ar)
        {
            ar.WriteUserDataNoLen(Info);
            ar.WriteInt32(Address);
            ar.WriteUserDataNoLen(Verify);
            return true;
        }
    }

    /// <summary>
    /// 通知服务器客户端已经准备好
    /// </summary>
    [ClientMessage(9, true)]
    public class MessageClientReady : TMessageBase<MessageClientReady>
    {
        /// <summary>
        /// Writes nothing; the id alone is the message.
        /// </summary>
        public override bool Store(StoreArchive ar)
        {
            return true;
        }
    }

    [ClientMessage(0, true)]
    public class MessageClientGetVerify : TMessageBase<MessageClientGetVerify>
    {
        /// <summary>
        /// Empty body; the request consists of the id only.
        /// </summary>
        public override bool Store(StoreArchive ar)
        {
            return true;
        }
    }

    [ClientMessage(8, true)]
    public class MessageClientSpeech : TMessageBase<MessageClientSpeech>
    {
        public string Content = string.Empty;

        public override bool Store(StoreArchive ar)
        {
            // Uses the no-length writer, so nothing marks where the text ends; it is the only
            // field in the message.
            return ar.WriteWideStrNoLen(Content);
        }
    }

    [ClientMessage(3, true)]
    public class MessageClientGetWorldInfo : TMessageBase<MessageClientGetWorldInfo>
    {
        public int InfoType;
        public string Content;
        public override bool Store(StoreArchive ar)
        {
            ar.WriteInt32(InfoType);
            // Content is written only when non-empty, so the reader has to treat the string after
            // InfoType as optional.
            if (!string.IsNullOrEmpty(Content))
            {
                ar.WriteWideStr(Content);
            }

            return true;
        }
    }

    [ClientMessage(4, true)]
    public class MessageClientChooseRole : TMessageBase<MessageClientChooseRole>
    {
        public string RoleName;
        public byte[] Verify;
        public int ExtraData; //是否创建机器人服务器，1 是 0 不是
        public override bool Store(StoreArchive ar)
        {
            // Passes a fixed width of (ROLENAME_MAX_LENGTH + 1) * 2; with a maximum of 16 the
            // width would be 34.
            ar.WriteUnicodeLen(RoleName, (Const.ROLENAME_MAX_LENGTH + 1) * 2);
            ar.WriteUserDataNoLen(Verify);
            // ExtraData is sent as a single byte, matching the 1 or 0 values given in its field
            // comment.
            ar.WriteInt8(ExtraData);
            return true;
        }
    }

    [ClientMessage(12, true)]
    public class MessageClientReliveRole : TMessageBase<MessageClientReliveRole>
    {
        public string RoleName;
        public override bool Store(StoreArchive ar)
        {
            // Same fixed-width role name field as MessageClientChooseRole, with nothing written
            // after it.
            ar.WriteUnicodeLen(RoleName, (Const.ROLENAME_MAX_LENGTH + 1) * 2);
            return true;
        }
    }
    [ClientMessage(6, true)]
    public class MessageClientDeleteRole : TMessageBase<MessageClientDeleteRole>
    {
        public string RoleName;

        public override bool Store(StoreArchive ar)
        {
            ar.WriteUnicodeLen(RoleName, (Const.ROLENAME_MAX_LENGTH + 1) * 2);
            return true;
        }
    }

    [ClientMessage(7, true)]
    public class MessageClientSelectTarget : TMessageBase<MessageClientSelectTarget>
    {

        public ObjectID Target;
        public byte[] Verify;
        public int Index;

        public int FuncID;//功能ID
        public override bool Store(StoreArchive ar)
        {
            // Wire order is Verify, Index, Target, FuncID, which differs from the order the fields
            // are declared in.
            ar.WriteUserDataNoLen(Verify);
            ar.WriteInt32(Index);
            ar.WriteObject(Target);
            ar.WriteInt32(FuncID);
            return true;
        }
    }

    [ClientMessage(2, true)]
    public class MessageClientLogin : TMessageBase<MessageClientLogin>
    {
        public int Version;
        public byte[] Verify;//verify key is 16 Bytes;
        public int Local;//0 Logic 1 Local 
        public int Platform;

        public string Account = string.Empty;
        public string Password = string.Empty;
        public string LoginString = "0";
        public int LoginType = 1;
        public string Device = string.Empty;//设备唯一标识
        public string PropMD5 = string.Empty; //物品表MD5
        public string TableMd5 = string.Empty;
        public string RoleName = string.Empty; //选择的角色名称
        public string SceneInfo = string.Empty;//场景信息

        public override bool Store(StoreArchive ar)
        {
            ar.WriteInt32(Version);
            // Verify is written with no length, so its 16-byte size is part of the layout.
            ar.WriteUserDataNoLen(Verify);
            byte[] tempAcount = null;
            byte[] tempPassword = null;
            int accountTempLen = 0;
            int passwordTempLen = 0;
            // Both encodings are attempted before either is written, so the account and password
            // always go out in the same form, encoded or plain.
            bool acountResult = fxVerify.EncodeAccount(Account, ref tempAcount, ref accountTempLen); //加密账号密码
            bool passwordResult = fxVerify.EncodePassword(Password, ref tempPassword, ref passwordTempLen);
            if (acountResult && passwordResult)
            {
                // Encoded bytes use the length-carrying WriteUserData, while the fallback below
                // sends the plain strings with WriteString.
                ar.WriteUserData(tempAcount);
                ar.WriteUserData(tempPassword);
            }
            else
            {
                ar.WriteString(Account);
                ar.WriteString(Password);
            }

            // The remaining strings use three writers: UTF-8 for LoginString, wide for RoleName,
            // and WriteString for the rest.
            ar.WriteUTF8String(LoginString);
            ar.WriteInt32(LoginType);
            // Local is sent as one byte, in line with its 0 or 1 field comment.
            ar.WriteInt8(Local);
            ar.WriteString(Device);
            // A null MD5 string is replaced by an empty one so the field is always present.
            if (PropMD5 != null)
                ar.WriteString(PropMD5);
            else
                ar.WriteString(string.Empty);
            if(TableMd5 != null)
                ar.WriteString(TableMd5);
            else
                ar.WriteString(string.Empty);
            ar.WriteWideStr(RoleName);
            ar.WriteString(SceneInfo);
            ar.WriteInt32(Platform);

            return true;
        }
    }
    [ClientMessage(5, true)]
    public class MessageClientCreateRole : TMessageBase<MessageClientCreateRole>
    {
        public int Index;
        public string RoleName = string.Empty;
        public int Lv = 1;
        public int Job;
        public int Sex;
        public int Camp;
        public override bool Store(StoreArchive ar)
        {
            // Lv and Camp are not written here; only MessageClientCreateRobotRole sends them.
            ar.WriteInt32(Index);

            ar.WriteUnicodeLen(RoleName, (Const.ROLENAME_MAX_LENGTH + 1) * 2);


            // Count of the type/value pairs that follow, each a one-byte tag of 2 and an Int32;
            // here the two pairs are Job and Sex.
            ar.WriteUInt16(2);

            ////类型，UINT8
            ar.WriteInt8(2);
            ////数值，INT32
            ar.WriteInt32(Job);

            ////类型，UINT8
            ar.WriteInt8(2);
            ////数值，INT32
            ar.WriteInt32(Sex);
            return true;
        }
    }

    /// <summary>
    /// Shares id 5 with MessageClientCreateRole and inherits MsgId from
    /// TMessageBase&lt;MessageClientCreateRole&gt;, so both report the same id and a factory that
    /// registers both keeps only the first one found.
    /// </summary>
    [ClientMessage(5, true)]
    public class MessageClientCreateRobotRole : MessageClientCreateRole
    {
        public override bool Store(StoreArchive ar)
        {
            ar.WriteInt32(Index);

            ar.WriteUnicodeLen(RoleName, (Const.ROLENAME_MAX_LENGTH + 1) * 2);


            // Four pairs follow instead of two: Job, Sex, Lv and Camp, in that order.
            ar.WriteUInt16(4);

            ////类型，UINT8
            ar.WriteInt8(2);
            ////数值，INT32
            ar.WriteInt32(Job);

            ////类型，UINT8
            ar.WriteInt8(2);
            ////数值，INT32
            ar.WriteInt32(Sex);

            ////类型，UINT8
            ar.WriteInt8(2);
            ////数值，INT32
            ar.WriteInt32(Lv);

            ////类型，UINT8
            ar.WriteInt8(2);
            ////数值，INT32
            ar.WriteInt32(Camp);
            return true;
        }
    }


    [ClientMessage(11, true)]
    public class MessageClientRequestMove : TMessageBase<MessageClientRequestMove>
    {
        public int Model;  //0 client 1, server

        public float SrcX;
        public float SrcZ;
        public float DestX;
        public float DestZ;
        public float Height;
        public float Speed;

        public bool IsStop;
        public override bool Store(StoreArchive ar)
        {
            ar.WriteInt8(Model);
            // A stop takes priority over Speed and sends only the source and destination
            // coordinates.
            if (IsStop)
            {
                // The Int16 before the floats is their count: 4 here, 6 with Speed, 5 without.
                ar.WriteInt16(4);
                ar.WriteFloat(SrcX);
                ar.WriteFloat(SrcZ);
                ar.WriteFloat(DestX);
                ar.WriteFloat(DestZ);
                return true;
            }


            // Speed is sent only when positive; e.g. Speed 0 gives a count of 5 and omits it,
            // Speed 3.5 gives 6.
            if (Speed > 0)
            {
                ar.WriteInt16(6);
                ar.WriteFloat(SrcX);
                ar.WriteFloat(SrcZ);
                ar.WriteFloat(DestX);
                ar.WriteFloat(DestZ);
                ar.WriteFloat(Height);
                ar.WriteFloat(Speed);
            }
            else
            {
                ar.WriteInt16(5);
                ar.WriteFloat(SrcX);
                ar.WriteFloat(SrcZ);
                ar.WriteFloat(DestX);
                ar.WriteFloat(DestZ);
                ar.WriteFloat(Height);
            }
            return true;
        }
    }

    [ClientMessage(25, true)]
    public class MessageClientHeartbeat : TMessageBase<MessageClientHeartbeat>
    {
        public override bool Store(StoreArchive ar)
        {
            // No payload; the id alone is the heartbeat.
            return true;
        }
    }

    [ClientMessage(26, true)]
    public class MessageClientTracert : TMessageBase<MessageClientTracert>
    {
        public uint Timestamp;
        public uint TraceType;
        public uint Serial;
        public uint Extra;
        public override bool Store(StoreArchive ar)
        {
            // TraceType and Extra are declared uint but written with 8-bit and 16-bit writers, so
            // their wire fields are narrower than the fields here.
            ar.WriteUInt32(Timestamp);
            ar.WriteUInt8(TraceType);
            ar.WriteUInt32(Serial);
            ar.WriteUInt16(Extra);
            return true;
        }
    }
}
