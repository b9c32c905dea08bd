/*
 * Decodes messages sent from the server to the client. Each class carries a ServerMessage
 * attribute that ties it to a MessageType, and each Load override reads that message's fields from
 * a LoadArchive in a fixed order, returning false at the first failed read. Fields read before a
 * failure keep their new values, and later fields keep their previous or default values. Some
 * messages continue with property, row or object data after a short header; for these, Load stores
 * the archive in LoadAr once the header is read and leaves the remaining bytes for whoever handles
 * the message. Classes that implement IReleaseAble reset their scalars and drop or clear their
 * lists in Release.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Util;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Galletro.Client.Core.ServerNet;

namespace Galletro.Client.Core.Protocol
{
    /// <summary>
    /// Login success reply. Load reads ten 32-bit integers in field order, then RoleNum role
    /// records through ReadLoginRoleData. A failure inside the role data is logged and fails the
    /// whole message, so a caller sees only a single false result.
    /// </summary>
    [ServerMessage(MessageType.SM_LOGIN_SUCCEED, true)]
    public class MessageServerLoginSucceed : TMessageBase<MessageServerLoginSucceed>,
                                             IReleaseAble
    {
        public int IsFree;                  //地图不需要排队该标志为1，否则为0
        public int Points;                  //用户点数
        public int Year, Month, Day, Hour;  //系统时间，年
        public int Minute, Second;          //系统时间，秒
        public int DynamicKey;              //动态密钥，用于第二次登陆时加密
        public int RoleNum;                 //返回可选择的角色数量
        /// <summary>
        /// Rebuilt on each ReadLoginRoleData call. If decoding stops partway it holds the roles
        /// decoded so far, and it is an empty list, not null, when RoleNum is zero or negative.
        /// </summary>
        public List<RoleData> Roles;        //角色数据列表

        public MessageServerLoginSucceed()
        {
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt32(ref IsFree)) return false;
            if (!ar.ReadInt32(ref Points)) return false;
            if (!ar.ReadInt32(ref Year)) return false;
            if (!ar.ReadInt32(ref Month)) return false;
            if (!ar.ReadInt32(ref Day)) return false;
            if (!ar.ReadInt32(ref Hour)) return false;
            if (!ar.ReadInt32(ref Minute)) return false;
            if (!ar.ReadInt32(ref Second)) return false;
            if (!ar.ReadInt32(ref DynamicKey)) return false;
            if (!ar.ReadInt32(ref RoleNum)) return false;

            // RoleNum comes straight from the stream and is used only as a loop bound, so no role
            // is read when it is zero or negative.
            if (!ReadLoginRoleData(RoleNum, ref ar))
            {
                SysLogHelper.OnLog(SysLogType.LOG_MESSAGEHANDLE, "read login role data failed.");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each role record is a 16-bit column count followed by that many values, each prefixed by
        /// an 8-bit type tag. Values are appended to data.paraList in stream order, so paraList
        /// index n is column n, and the known columns are then copied into RoleData fields. Returns
        /// false on the first short read or unknown tag.
        /// </summary>
        private bool ReadLoginRoleData(int nRoleNum, ref LoadArchive loadAr)
        {
            // A new list on every call replaces any roles left from an earlier Load.
            Roles = new List<RoleData>();

            for (int i = 0; i < nRoleNum; i++)
            {
                uint nColNum = 0;
                RoleData data = new RoleData();
                // The count is read as unsigned 16 bits into a uint, so it is never negative. A
                // count of zero gives a role with no columns and skips the field mappings below,
                // apart from the deletion reset.
                if (!loadAr.ReadUInt16(ref nColNum))
                {
                    return false;
                }
                for (uint j = 0;j < nColNum; j++)
                {
                    int nType = 0;
                    if (!loadAr.ReadInt8(ref nType)) return false;
                    // The cast through byte keeps only the low 8 bits of the tag before it is
                    // matched against VarType.
                    switch ((VarType)(byte)nType)
                    {
                        case VarType.VT_BOOL:
                            int nBool = 0;
                            if (!loadAr.ReadInt8(ref nBool)) return false;
                            // Any tag value above zero becomes true; zero, or anything not above
                            // zero, becomes false.
                            if (nBool > 0)
                            {
                                data.paraList.AddBool(true);
                            }
                            else
                            {
                                data.paraList.AddBool(false);
                            }
                            break;
                        case VarType.VT_INT32:
                            int nVal = 0;
                            if (!loadAr.ReadInt32(ref nVal))
                            {
                                return false;
                            }
                            data.paraList.AddInt(nVal);
                            break;
                        case VarType.VT_INT64:
                            long nVal64 = 0;
                            if (!loadAr.ReadInt64(ref nVal64)) return false;
                            data.paraList.AddInt64(nVal64);
                            break;
                        case VarType.VT_F32:
                            float fVal = 0;
                            if (!loadAr.ReadFloat(ref fVal)) return false;
                            data.paraList.AddFloat(fVal);
                            break;
                        case VarType.VT_F64:
                            double fVal64 = 0;
                            if (!loadAr.ReadDouble(ref fVal64)) return false;
                            data.paraList.AddDouble(fVal64);
                            break;
                        case VarType.VT_STRING:
                            string strVal = string.Empty;
                            if (!loadAr.ReadUTF8String(ref strVal)) return false;
                            data.paraList.AddString(strVal);
                            break;
                        case VarType.VT_WIDESTR:
                            string strWideVal = string.Empty;
                            if (!loadAr.ReadWideStr(ref strWideVal)) return false;
                            data.paraList.AddWideStr(strWideVal);
                            break;
                        case VarType.VT_OBJECT:
                            ObjectID objId = ObjectID.zero;
                            if (!loadAr.ReadObject(ref objId)) return false;
                            data.paraList.AddObject(objId);
                            break;
                        // An unknown tag ends decoding, because the width of its value is unknown
                        // and the following bytes could not be located.
                        default:
                            SysLogHelper.OnLog(SysLogType.LOG_MESSAGEHANDLE, "read login role type error.");
                            return false;
                    }
                }
                // Mapping needs at least four columns, and each field is copied only when its
                // column has the expected type; otherwise the field keeps its RoleData default.
                // Example: columns INT32 3, INT32 0, WIDESTR, WIDESTR give RoleIndex 3, SysFlags
                // 0, and Name and Para from the two strings.
                if (nColNum >= 4)
                {
                    if (data.paraList.GetType(0) == VarType.VT_INT32)
                    {
                        data.RoleIndex = data.paraList.GetInt32(0, 0);
                    }
                    if (data.paraList.GetType(1) == VarType.VT_INT32)
                    {
                        data.SysFlags = data.paraList.GetInt32(1, 0);
                    }
                    if (data.paraList.GetType(2) == VarType.VT_WIDESTR)
                    {
                        data.Name = data.paraList.GetWideStr(2, string.Empty);
                    }
                    if (data.paraList.GetType(3) == VarType.VT_WIDESTR)
                    {
                        data.Para = data.paraList.GetWideStr(3, string.Empty);
                    }
                }

                //返回删除信息
                if (nColNum >= 6)
                { 
                    // Deletion columns are again applied only when the tag matches: an INT32 in
                    // column 4 goes through SetDeleted, a double in column 5 becomes DeleteTime,
                    // and a narrow string in column 6 becomes Serverinfo.
                    if (data.paraList.GetType(4) == VarType.VT_INT32)
                    {
                        int iDeleted = data.paraList.GetInt32(4, 0);
                        data.SetDeleted(iDeleted);
                    }
                    if (data.paraList.GetType(5) == VarType.VT_F64)
                    {
                        data.DeleteTime = data.paraList.GetDouble(5, 0);
                    }
                    if (data.paraList.GetType(6) == VarType.VT_STRING)
                    {
                        data.Serverinfo = data.paraList.GetString(6, string.Empty);
                    }
                }
                else
                {
                    // With fewer than six columns the role is marked not deleted with a zero time.
                    // Serverinfo is not touched on this path.
                    data.Deleted = 0;
                    data.DeleteTime = 0;
                }


                Roles.Add(data);
            }
            return true;
        }

        /// <summary>
        /// Zeroes every scalar and sets Roles to null, so code reading the message after Release
        /// must expect null rather than an empty list.
        /// </summary>
        public void Release()
        {
            IsFree = 0;
            Points = 0;
            Year = 0;
            Month = 0;
            Day = 0;
            Hour = 0;
            Minute = 0;
            Second = 0;
            DynamicKey = 0;
            RoleNum = 0;
            if (Roles != null)
            {
                Roles = null;
            }
        }
    }

    /// <summary>
    /// World broadcast: a 16-bit type read into an int, then a wide string read with
    /// ReadWideStrNoLen. Info stays null until a Load succeeds, because the constructor sets only
    /// InfoType.
    /// </summary>
    [ServerMessage(MessageType.SM_WORLD_INFO, true)]
    public class MessageServerWorldInfo : TMessageBase<MessageServerWorldInfo>
    {
        public int InfoType;                    //类型
        public string Info;                    //消息内容

        public MessageServerWorldInfo()
        {
            InfoType = 0;
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt16(ref InfoType)) return false;
            if (!ar.ReadWideStrNoLen(ref Info)) return false;
            return true;
        }
    }

    /// <summary>
    /// Queue status: three 32-bit integers read in field order, with no trailing data.
    /// </summary>
    [ServerMessage(MessageType.SM_QUEUE, true)]
    public class MessageServerQueue : TMessageBase<MessageServerQueue>
    {
        public int QueueId;     //进入场景的安全码 0为场景服务器登陆成功
        public int Position;    //当前Id所在队列的排位
        public int PriorCount;  //高级玩家数量

        public MessageServerQueue()
        {
            QueueId =0;
            Position = 0;
            PriorCount = 0;
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt32(ref QueueId)) return false;
            if (!ar.ReadInt32(ref Position)) return false;
            if (!ar.ReadInt32(ref PriorCount)) return false;
            return true;
        }
    }

    /// <summary>
    /// Termination notice carrying a single 32-bit result code.
    /// </summary>
    [ServerMessage(MessageType.SM_TERMINATE, true)]
    public class MessageServerTerminate : TMessageBase<MessageServerTerminate>
    {
        public int Result;      //操作结果0为成功，其他为失败 6为账户无效 7为相同角色
        public MessageServerTerminate()
        {
            Result = 0;
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt32(ref Result)) return false;
            return true;
        }
    }

    /// <summary>
    /// Property table definition. Load first hashes the archive's data, then reads a 16-bit count
    /// and that many entries, each a name read with ReadStringNoLen and an 8-bit type. Each entry
    /// is stored with nCount set to zero. Release sets TableMd5 to empty and PropList to null.
    /// </summary>
    [ServerMessage(MessageType.SM_PROPERTY_TABLE, true)]
    public class MessageServerPropTable : TMessageBase<MessageServerPropTable>, IReleaseAble
    {
        public string TableMd5;            //md5 数据
        public List<PropData> PropList;

        public MessageServerPropTable()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            // The hash covers GetData from offset 0 for GetLength bytes and is taken before any
            // field is read, so it does not follow the current read position.
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            byte[] bts = MD5.ComputeHash(ar.GetData(), 0, ar.GetLength());
            // The 16 hash bytes are turned into text with Encoding.Default, not into hex digits.
            // The string is therefore only comparable with one produced the same way under the
            // same code page.
            TableMd5 = Encoding.Default.GetString(bts);

            int nCount = 0;
            if (!ar.ReadInt16(ref nCount)) return false;
            PropList = new List<PropData>();
            // The index steps by 2 up to nCount * 2, so the loop runs nCount times; for example,
            // nCount 3 gives i = 0, 2, 4. A zero or negative count leaves PropList empty.
            for (int i = 0; i < nCount * 2; i += 2)
            {
                string name = string.Empty;
                if (!ar.ReadStringNoLen(ref name)) return false;

                int type = 0;
                if (!ar.ReadInt8(ref type)) return false;

                PropData data = PropData.zero;
                data.nCount = 0;
                data.strName = name;
                data.nType = type;
                PropList.Add(data);
            }
            return true;
        }

        public void Release()
        {
            TableMd5 = string.Empty;
            PropList = null;
        }
    }

    /// <summary>
    /// Record table definition, hashed the same way as the property table. Each record is a name, a
    /// 16-bit column count and one 8-bit type per column. AddRecColType can reject a column, and
    /// that fails the whole message.
    /// </summary>
    [ServerMessage(MessageType.SM_RECORD_TABLE, true)]
    public class MessageServerRecordTable : TMessageBase<MessageServerRecordTable>,IReleaseAble
    {
        public string TableMd5;            //md5 数据
        public List<RecData> RecList;       //表格列表

        public MessageServerRecordTable()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            MD5CryptoServiceProvider MD5 = new MD5CryptoServiceProvider();
            byte[] bts = MD5.ComputeHash(ar.GetData(), 0, ar.GetLength());
            TableMd5 = Encoding.Default.GetString(bts);

            int nCount = 0;
            if (!ar.ReadInt16(ref nCount)) return false;

            RecList = new List<RecData>();

            // Records decoded before a failure stay in RecList.
            for (int i = 0; i < nCount; i++)
            {
                string strName = string.Empty;
                if (!ar.ReadStringNoLen(ref strName)) return false;

                int nCols = 0;
                if (!ar.ReadInt16(ref nCols)) return false;

                RecData rdata = new RecData();

                rdata.strName = strName;
                rdata.nCols = nCols;

                // Column types arrive in order and j is passed as the column index, so the type
                // for column 0 is always added first.
                for (int j = 0; j < nCols; ++j)
                {
                    int nType = 0;
                    if (!ar.ReadInt8(ref nType)) return false;

                    if (!rdata.AddRecColType(j, nType)) return false;
                }
                
                RecList.Add(rdata);
            }
            return true;
        }

        public void Release()
        {
            TableMd5 = string.Empty;
            RecList = null;
        }
    }

    /// <summary>
    /// Scene entry: a dynamic key, the player's ObjectID and a 16-bit property count. The PropCount
    /// property entries that follow are left unread in LoadAr for the handler.
    /// </summary>
    [ServerMessage(MessageType.SM_ENTRY_SCENE, true)]
    public class MessageServerEntryScene : TMessageBase<MessageServerEntryScene>
    {
        public int DynamicKey;                    //动态密钥
        public ObjectID PlayerId = ObjectID.zero; //玩家Id
        public int PropCount;                     //玩家属性数量
        public LoadArchive LoadAr;

        public MessageServerEntryScene()
        {
        }

        public override bool Load(LoadArchive ar)
        {
            // The archive is assigned first and then read through LoadAr, so the stored archive is
            // the one advanced past the header, whether LoadArchive is a class or a struct.
            LoadAr = ar; 
            if (!LoadAr.ReadInt32(ref DynamicKey)) return false;
            if (!LoadAr.ReadObject(ref PlayerId)) return false;
            if (!LoadAr.ReadInt16(ref PropCount)) return false;
            return true;
        }
    }

    /// <summary>
    /// Scene exit carries no payload; Load reads nothing and always succeeds.
    /// </summary>
    [ServerMessage(MessageType.SM_EXIT_SCENE, true)]
    public class MessageServerExitScene : TMessageBase< MessageServerExitScene>
    {
        public MessageServerExitScene()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            return true;
        }
    }

    /// <summary>
    /// Object appearance: ObjectID, current position, destination and a 16-bit property count, with
    /// the property entries left in LoadAr. Post and Dest are created once per instance and filled
    /// in place by their init methods.
    /// </summary>
    [ServerMessage(MessageType.SM_ADD_OBJECT, true)]
    public class MessageServerAddObject : TMessageBase< MessageServerAddObject>
    {
        public ObjectID ObjID = ObjectID.zero;    //对象Id
        public OuterPost Post = OuterPost.Create();           //对象位置信息
        public OuterDest Dest = OuterDest.Create();           //对象目标位置
        public int PropCount;                     //属性数量
        public LoadArchive LoadAr;
        public MessageServerAddObject()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadObject(ref ObjID)) return false;
            // LoadAr is passed by ref, so the position and destination readers advance the stored
            // archive itself, and PropCount is read after them.
            if (!Post.initOuterPost(ref LoadAr)) return false;
            if (!Dest.initOuterDest(ref LoadAr)) return false;
            if (!LoadAr.ReadInt16(ref PropCount)) return false;
            return true;
        }
    }

    /// <summary>
    /// Object removal: only the ObjectID is read.
    /// </summary>
    [ServerMessage(MessageType.SM_REMOVE_OBJECT, true)]
    public class MessageServerRemoveObject : TMessageBase<MessageServerRemoveObject>
    {
        public ObjectID ObjID = ObjectID.zero;    //对象Id

        public MessageServerRemoveObject()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadObject(ref ObjID)) return false;
            return true;
        }
    }

    /// <summary>
    /// Scene property update: Load reads nothing and only keeps the archive, so the handler parses
    /// the whole payload.
    /// </summary>
    [ServerMessage(MessageType.SM_SCENE_PROPERTY, true)]
    public class MessageServerSceneProperty : TMessageBase<MessageServerSceneProperty>
    {
        public LoadArchive LoadAr;
        public MessageServerSceneProperty()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            return true;
        }
    }

    /// <summary>
    /// Object property update: an 8-bit visibility flag and the ObjectID, with the property data
    /// left in LoadAr.
    /// </summary>
    [ServerMessage(MessageType.SM_OBJECT_PROPERTY, true)]
    public class MessageServerObjectProperty : TMessageBase<MessageServerObjectProperty>
    {
        public LoadArchive LoadAr;
        public int IsView;              //0表示不可视对象属性，1为可视对象属性视野，2为可视对象属性视距 若改变视距 先发0在发1
        public ObjectID ObjId = ObjectID.zero;        //对象Id
        public MessageServerObjectProperty()
        {
          
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadInt8(ref IsView)) return false;
            if (!LoadAr.ReadObject(ref ObjId)) return false;
            return true;
        }
    }

    /// <summary>
    /// Row addition: an 8-bit object flag and the ObjectID, then the record index, insert row and
    /// row total as 16-bit values. The row contents remain in LoadAr.
    /// </summary>
    [ServerMessage(MessageType.SM_RECORD_ADDROW, true)]
    public class MessageServerRecordAddRow : TMessageBase<MessageServerRecordAddRow>
    {
        public LoadArchive LoadAr;
        public int ObjectFlag;  //0为场景对象 1为可视对象 
        public ObjectID ObjId = ObjectID.zero;     //对象Id
        public int Index;       //表索引
        public int RowId;       //增加时候的行数
        public int Rows;        //增加后所有行数

        public MessageServerRecordAddRow()
        {
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadInt8(ref ObjectFlag)) return false;
            if (!LoadAr.ReadObject(ref ObjId)) return false;
            if (!LoadAr.ReadInt16(ref Index)) return false;
            if (!LoadAr.ReadInt16(ref RowId)) return false;
            if (!LoadAr.ReadInt16(ref Rows)) return false;
            return true;
        }
    }

    /// <summary>
    /// Row deletion: the same layout as row addition without the row total. Nothing follows in the
    /// payload, so no archive is kept.
    /// </summary>
    [ServerMessage(MessageType.SM_RECORD_DELROW, true)]
    public class MessageServerRecordDelRow : TMessageBase<MessageServerRecordDelRow>
    {
        public int ObjectFlag;
        public ObjectID ObjId = ObjectID.zero;
        public int Index;
        public int RowId;

        public MessageServerRecordDelRow()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt8(ref ObjectFlag)) return false;
            if (!ar.ReadObject(ref ObjId)) return false;
            if (!ar.ReadInt16(ref Index)) return false;
            if (!ar.ReadInt16(ref RowId)) return false;
            return true;
        }
    }

    /// <summary>
    /// Grid change: flag, ObjectID, record index and a 16-bit change count, with the cell data left
    /// in LoadAr. Index starts at -1 and keeps that value until a Load reads it.
    /// </summary>
    [ServerMessage(MessageType.SM_RECORD_GRID, true)]
    public class MessageServerRecordGrid : TMessageBase<MessageServerRecordGrid>
    {
        public LoadArchive LoadAr;
        public int ObjectFlag;
        public ObjectID ObjId = ObjectID.zero;    //对象Id
        public int Index = -1;                    //表检索
        public int Count;                         //变更行数

        public MessageServerRecordGrid()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadInt8(ref ObjectFlag)) return false;
            if (!LoadAr.ReadObject(ref ObjId)) return false;
            if (!LoadAr.ReadInt16(ref Index)) return false;
            if (!LoadAr.ReadInt16(ref Count)) return false;
            return true;
        }
    }

    /// <summary>
    /// Record clear: flag, ObjectID and record index, with no trailing data. Index holds -1 until
    /// Load reads it.
    /// </summary>
    [ServerMessage(MessageType.SM_RECORD_CLEAR, true)]
    public class MessageServerRecordClear : TMessageBase<MessageServerRecordClear>
    {
        public int ObjectFlag;
        public ObjectID ObjId = ObjectID.zero;
        public int Index = -1;

        public MessageServerRecordClear()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt8(ref ObjectFlag)) return false;
            if (!ar.ReadObject(ref ObjId)) return false;
            if (!ar.ReadInt16(ref Index)) return false;
            return true;
        }
    }

    /// <summary>
    /// View creation: the view id as unsigned 16 bits, then capacity and property count as 16-bit
    /// values, with the property data left in LoadAr.
    /// </summary>
    [ServerMessage(MessageType.SM_CREATE_VIEW, true)]
    public class MessageServerCreateView : TMessageBase<MessageServerCreateView>
    {
        public uint ViewId;
        public int Capacity;
        public int PropCount;
        public LoadArchive LoadAr;
        public MessageServerCreateView()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadUInt16(ref ViewId)) return false;
            if (!LoadAr.ReadInt16(ref Capacity)) return false;
            if (!LoadAr.ReadInt16(ref PropCount)) return false;
            return true;
        }
    }

    /// <summary>
    /// View deletion: a single unsigned 16-bit view id.
    /// </summary>
    [ServerMessage(MessageType.SM_DEL_VIEW, true)]
    public class MessageServerDelView : TMessageBase<MessageServerDelView>
    {
        public uint ViewId;
        public MessageServerDelView()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadUInt16(ref ViewId)) return false;
            return true;
        }
    }

    /// <summary>
    /// View property update: view id and property count, with the properties left in LoadAr.
    /// </summary>
    [ServerMessage(MessageType.SM_VIEW_PROPERTY, true)]
    public class MessageServerViewProperty : TMessageBase<MessageServerViewProperty>
    {
        public uint ViewId;
        public int PropCount;
        public LoadArchive LoadAr;
        public MessageServerViewProperty()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadUInt16(ref ViewId)) return false;
            if (!LoadAr.ReadInt16(ref PropCount)) return false;
            return true;
        }
    }

    /// <summary>
    /// Object added to a view. ObjId here is a 16-bit value held in an int, not an ObjectID as in
    /// the scene messages. Its properties follow in LoadAr.
    /// </summary>
    [ServerMessage(MessageType.SM_VIEW_ADD_OBJECT, true)]
    public class MessageServerViewAddObject : TMessageBase<MessageServerViewAddObject>
    {
        public uint ViewId;    
        public int ObjId;
        public int PropCount;
        public LoadArchive LoadAr;
        public MessageServerViewAddObject()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadUInt16(ref ViewId)) return false;
            if (!LoadAr.ReadInt16(ref ObjId)) return false;
            if (!LoadAr.ReadInt16(ref PropCount)) return false;
            return true;
        }
    }

    /// <summary>
    /// Object removed from a view: the view id and the same 16-bit object value used by view
    /// addition.
    /// </summary>
    [ServerMessage(MessageType.SM_VIEW_REMOVE_OBJECT, true)]
    public class MessageServerViewRemoveObject : TMessageBase<MessageServerViewRemoveObject>
    {
        public uint ViewId;
        public int ObjId;
        public MessageServerViewRemoveObject()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadUInt16(ref ViewId)) return false;
            if (!ar.ReadInt16(ref ObjId)) return false;
            return true;
        }
    }

    /// <summary>
    /// Speech: the speaker's ObjectID followed by the content, read with ReadWideStrNoLen.
    /// </summary>
    [ServerMessage(MessageType.SM_SPEECH, true)]
    public class MessageServerSpeech : TMessageBase<MessageServerSpeech>
    {
        public ObjectID Speecher = ObjectID.zero;       //说话者
        public string Content = string.Empty;            //对话内容

        public MessageServerSpeech()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadObject(ref Speecher)) return false;
            if (!ar.ReadWideStrNoLen(ref Content)) return false;
            return true;
        }
    }

    /// <summary>
    /// System info: a 16-bit type and the content, read with ReadWideStrNoLen.
    /// </summary>
    [ServerMessage(MessageType.SM_SYSTEM_INFO, true)]
    public class MessageServerSysInfo : TMessageBase<MessageServerSysInfo>
    {
        public int InfoType;        //消息类型
        //0：聊天框			1：智能快捷通信栏		2：智能快捷通信栏 + 聊天框
        //3：中央提示框		4：中央提示框		+ 聊天框
        //5：聊天框 + 中央提示框中
        //6：聊天框上方弹出框中（滚动播放）
        //10/11/12/13/14：商店促销消息，第二位上对应如前的播放区域设定
        public string Content = string.Empty;   //对话内容

        public MessageServerSysInfo()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt16(ref InfoType)) return false;
            if (!ar.ReadWideStrNoLen(ref Content)) return false;
            return true;
        }
    }

    /// <summary>
    /// Menu for an object: the ObjectID, a 16-bit entry count, then per entry an 8-bit type, a
    /// 16-bit mark and a wide string, each read straight into the MenuData fields by ref. Release
    /// resets ObjId and drops the list.
    /// </summary>
    [ServerMessage(MessageType.SM_MENU, true)]
    public class MessageServerMenu : TMessageBase<MessageServerMenu>,IReleaseAble
    {
        public ObjectID ObjId = ObjectID.zero;       //对象Id
        public List<MenuData> Menus;

        public MessageServerMenu()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadObject(ref ObjId)) return false;
            int size = 0;
            if (!ar.ReadInt16(ref size)) return false;

            Menus = new List<MenuData>();

            // Entries decoded before a failed read stay in Menus, and a count of zero or less
            // leaves an empty list.
            for (int i = 0; i < size; ++i)
            {
                MenuData menu = new MenuData();
                if (!ar.ReadInt8(ref menu.nType)) return false;
                if (!ar.ReadInt16(ref menu.nMark)) return false;
                if (!ar.ReadWideStr(ref menu.info)) return false;

                Menus.Add(menu);
            }
            return true;
        }

        public void Release()
        {
            ObjId = ObjectID.zero;
            Menus = null;
        }
    }

    /// <summary>
    /// Menu clear declares no fields and does not override Load, so decoding falls to whatever
    /// TMessageBase provides.
    /// </summary>
    [ServerMessage(MessageType.SM_MENU_CLEAR, true)]
    public class MessageServerMenuClear : TMessageBase<MessageServerMenuClear>
    {
        public MessageServerMenuClear()
        {
            
        }
    }

    //脚本类自定义文本指令
    [ServerMessage(MessageType.SM_CUSTOMMSG, true)]
    public class MessageServerCustom : TMessageBase<MessageServerCustom>,IReleaseAble
    {
        /// <summary>
        /// -1 means no command has been decoded, and Release restores this value.
        /// </summary>
        public int Cmd = -1;                     //类型编号
        public VarList Args;

        public MessageServerCustom()
        {
            
        }

        /// <summary>
        /// The payload is a 16-bit value count followed by that many typed values. The first value
        /// gives Cmd and the rest go into Args. Example: nSize 3 gives Cmd from the first value and
        /// two values in Args; nSize 1 gives Cmd and an empty Args.
        /// </summary>
        public override bool Load(LoadArchive ar)
        {
            int nSize = 0;
            if (!ar.ReadInt16(ref nSize)) return false;
            // A count below one leaves no command value, so the message is rejected before any
            // list is taken from the pool.
            if (nSize < 1) return false;
            // Lists come from VarList.GetVarList and are returned with Collect. The temporary list
            // is collected on both the success and failure paths once Cmd has been copied out.
            VarList cmd = VarList.GetVarList();
            if (ServerDataHelper.LoadVarList(ar, 1, ref cmd) == 1)
            {
                Cmd = cmd.GetInt32(0, 0);
                cmd.Collect();
            }
            else
            {
                cmd.Collect();
                return false;
            }

            Args = VarList.GetVarList();
            --nSize;
            // LoadVarList's return is compared with the requested count, so a partial load counts
            // as a failure. In that case Args is collected and set to null, leaving no list for
            // the handler.
            if (nSize > 0 && nSize != ServerDataHelper.LoadVarList(ar, nSize, ref Args))
            {
                Args.Collect();
                Args = null;
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Resets Cmd to -1 and sets Args to null.
        /// </summary>
        public void Release()
        {
            Cmd = -1;
            Args = null;
        }
    }

    /// <summary>
    /// Position update: the ObjectID, then an OuterPost filled in place.
    /// </summary>
    [ServerMessage(MessageType.SM_MOVEMENT, true)]
    public class MessageServerLocation : TMessageBase<MessageServerLocation>
    {
        public ObjectID ObjID = ObjectID.zero;
        public OuterPost Pos = OuterPost.Create();
        public MessageServerLocation()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadObject(ref ObjID)) return false;
            if (!Pos.initOuterPost(ref ar)) return false;
            return true;
        }
    }

    /// <summary>
    /// Movement start: the ObjectID, then the destination filled in place.
    /// </summary>
    [ServerMessage(MessageType.SM_MOVING, true)]
    public class MessageServerMoving : TMessageBase<MessageServerMoving>
    {
        public ObjectID ObjID = ObjectID.zero;
        public OuterDest Dest = OuterDest.Create();
        public MessageServerMoving()
        {
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadObject(ref ObjID)) return false;
            if (!Dest.initOuterDest(ref ar)) return false;
            return true;
        }
    }

    /// <summary>
    /// Batch movement: a 16-bit count, then an ObjectID and a destination per entry. MovingQueue is
    /// created once and Load only appends to it, so entries from an earlier Load stay in front
    /// unless Release has cleared the list.
    /// </summary>
    [ServerMessage(MessageType.SM_MOVING_CONTINUE, true)]
    public class MessageServerMutilMoving : TMessageBase<MessageServerMutilMoving>,IReleaseAble
    {
        public class MovingInfo
        {
            public ObjectID ObjID = ObjectID.zero;
            public OuterDest Dest = OuterDest.Create();
            public MovingInfo() { }
        }
        public List<MovingInfo> MovingQueue = new List<MovingInfo>();
 
        public MessageServerMutilMoving()
        {
        }

        public override bool Load(LoadArchive ar)
        {
            int nCount = 0;

            if (!ar.ReadInt16(ref nCount)) return false;

            for (int i = 0; i < nCount; i++)
            {
                MovingInfo info = new MovingInfo();
                if (!ar.ReadObject(ref info.ObjID)) return false;
                if (!info.Dest.initOuterDest(ref ar)) return false;
                MovingQueue.Add(info);

            }
            return true;
        }

        /// <summary>
        /// Each entry's Dest is passed to OuterDest.Destory before the list is cleared; the
        /// MovingInfo objects themselves are simply dropped.
        /// </summary>
        public void Release()
        {
            foreach (MovingInfo info in MovingQueue)
            {
                OuterDest.Destory(info.Dest);
            }
            MovingQueue.Clear();
        }
    }

    /// <summary>
    /// Warning: a 16-bit type and the text, read with ReadWideStrNoLen.
    /// </summary>
    [ServerMessage(MessageType.SM_WARNING, true)]
    public class MessageServerWarning : TMessageBase<MessageServerWarning>
    {
        public int WarningType;
        public string WarningInfo = string.Empty;
        public MessageServerWarning() { }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt16(ref WarningType)) return false;
            if (!ar.ReadWideStrNoLen(ref WarningInfo)) return false;
            return true;
        }
    }

    /// <summary>
    /// GM message: a 32-bit id, a fixed-size name, then the text.
    /// </summary>
    [ServerMessage(MessageType.SM_GMCC, true)]
    public class MessageServerGMCC : TMessageBase<MessageServerGMCC>
    {
        public int Id;
        public string Name = string.Empty;
        public string Info = string.Empty;
        public MessageServerGMCC() { }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt32(ref Id)) return false;
            // The name occupies a fixed byte field of OUTER_OBJNAME_LENGTH + 1 two-byte units. For
            // a length of 15 that would be (15 + 1) * 2 = 32 bytes.
            if (!ar.ReadUnicodeLen(ref Name, (Const.OUTER_OBJNAME_LENGTH + 1) * 2)) return false;
            if (!ar.ReadWideStrNoLen(ref Info)) return false;
            return true;
        }
    }

    //连接状态
    [ServerMessage(MessageType.SM_LINKTO, true)]
    public class MessageServerLinTo : TMessageBase<MessageServerLinTo>
    {
        public ObjectID Self = ObjectID.zero;          //自己的Id
        public ObjectID Target = ObjectID.zero;        //附加对象Id
        public OuterPost Postion = OuterPost.Create();          //对象位置
        public MessageServerLinTo()
        {
            
        }

        /// <summary>
        /// Reads the own ObjectID, the attached object's ObjectID and a position, in that order.
        /// </summary>
        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadObject(ref Self)) return false;
            if (!ar.ReadObject(ref Target)) return false;
            if (!Postion.initOuterPost(ref ar)) return false;
            return true;
        }
    }

    //解除链接状态
    [ServerMessage(MessageType.SM_UNLINK, true)]
    public class MessageServerUnlink : TMessageBase<MessageServerUnlink>
    {
        public ObjectID ObjID = ObjectID.zero;
        public MessageServerUnlink()
        {
            
        }

        /// <summary>
        /// Only the ObjectID is read.
        /// </summary>
        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadObject(ref ObjID)) return false;
            return true;
        }
    }

    //连体移动
    [ServerMessage(MessageType.SM_LINMOVE, true)]
    public class MessageServerLinMove : TMessageBase<MessageServerLinMove>
    {
        public ObjectID Self = ObjectID.zero;          //自己的Id,这时自己是受益对象，精灵骑玩家+
        public ObjectID Target = ObjectID.zero;        //附加对象Id，玩家+目标
        public OuterPost Postion = OuterPost.Create();          //对象位置
        public MessageServerLinMove()
        {
            
        }

        /// <summary>
        /// Same layout as the link message: two ObjectIDs, then a position filled in place.
        /// </summary>
        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadObject(ref Self)) return false;
            if (!ar.ReadObject(ref Target)) return false;
            if (!Postion.initOuterPost(ref ar)) return false;
            return true;
        }
    }

    /// <summary>
    /// View object move: view id, old slot and new slot, each 16 bits. Here ViewId is an int read
    /// with ReadInt16, unlike the uint view ids read with ReadUInt16 in the other view messages.
    /// </summary>
    [ServerMessage(MessageType.SM_VIEW_OBJECT_CHG_POS, true)]
    public class MessageServerViewObjectChangePos : TMessageBase<MessageServerViewObjectChangePos>
    {
        public int ViewId;
        public int Index;                       //位置
        public int NewIndex;                    //新位置
        public MessageServerViewObjectChangePos() 
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadInt16(ref ViewId)) return false;
            if (!ar.ReadInt16(ref Index)) return false;
            if (!ar.ReadInt16(ref NewIndex)) return false;
            return true;
        }
    }

    /// <summary>
    /// Multi-object property update: a 16-bit object count, with the per-object data left in
    /// LoadAr.
    /// </summary>
    [ServerMessage(MessageType.SM_MULTI_PROPERTY, true)]
    public class MessageServerMutilObjectProp : TMessageBase<MessageServerMutilObjectProp>
    {
        public int Count;                       //对象数量
        public LoadArchive LoadAr;
        public MessageServerMutilObjectProp() 
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadInt16(ref Count)) return false;
            return true;
        }
    }

    /// <summary>
    /// Multi-object addition: the same layout, a 16-bit count with the objects left in LoadAr.
    /// </summary>
    [ServerMessage(MessageType.SM_MULTI_ADD_OBJECT, true)]
    public class MessageServerMutilObjectAdd : TMessageBase<MessageServerMutilObjectAdd>
    {
        public int Count;                       //对象数量
        public LoadArchive LoadAr;
        public MessageServerMutilObjectAdd()
        {
            
        }

        public override bool Load(LoadArchive ar)
        {
            LoadAr = ar;
            if (!LoadAr.ReadInt16(ref Count)) return false;
            return true;
        }
    }

    /// <summary>
    /// Multi-object removal: a 16-bit count followed by that many ObjectIDs, all read here. Release
    /// drops the list.
    /// </summary>
    [ServerMessage(MessageType.SM_MULTI_REMOVE_OBJECT, true)]
    public class MessageServerMutilObjectRemove : TMessageBase<MessageServerMutilObjectRemove>, IReleaseAble
    {
        public List<ObjectID> Removes;
        public MessageServerMutilObjectRemove()
        {
           
        }

        public override bool Load(LoadArchive ar)
        {
            int nCount = 0;
            if (!ar.ReadInt16(ref nCount)) return false;
            Removes = new List<ObjectID>();
            // IDs read before a failed read stay in Removes, and a count of zero or less leaves an
            // empty list.
            for (int i = 0; i < nCount; i++)
            {
                ObjectID id = ObjectID.zero;
                if (!ar.ReadObject(ref id)) return false;

                Removes.Add(id);
            }
            return true;
        }

        public void Release()
        {
            Removes = null;
        }
    }

    /// <summary>
    /// Charge validation: a single UTF-8 string read with ReadUTF8StringNoLen.
    /// </summary>
    [ServerMessage(MessageType.MSG_CHARGE_VALID, true)]
    public class MessageServerChargeValidString : TMessageBase<MessageServerChargeValidString>
    {
        public string ValidString = string.Empty;     //授权字符串
        public MessageServerChargeValidString()
        {
                
        }

        public override bool Load(LoadArchive ar)
        {
            if (!ar.ReadUTF8StringNoLen(ref ValidString)) return false;
            return true;
        }
    }

}
