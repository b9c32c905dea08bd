/*
 * Builds client requests and sends them over the core's main connection. Most methods fill a typed
 * message, pass it to SendMainMessage and return that call's result. Login, role choice and target
 * selection first place an fxVerify code into a shared 16-byte buffer. OnCustom instead packs its
 * bytes by hand, with a header and a verify code, and sends them straight through the main net
 * object. The constructor subscribes to heartbeat events, so keep-alive and tracert messages go
 * out as the events arrive. OnSelectTarget and OnCustom share a message index counter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Galletro.Client.Core.Protocol;
using Galletro.Client.Core.Util;


namespace Galletro.Client.Core
{
    public class Requester
    {
        /// <summary>
        /// Number of bytes OnCustom reserves ahead of the packed arguments for its header. If the
        /// header plus the arguments exceed the buffer sized with this value, the send is refused.
        /// </summary>
        const int m_nCustomHeadSize = 64;
        /// <summary>
        /// Sequence number starting at 0. It is stamped into select-target and custom messages, fed
        /// to their verify codes, and advanced once per such message.
        /// </summary>
        int m_nMsgIndex;
        IGameCore m_core;
        /// <summary>
        /// Last tracert serial sent. It starts at 0 and then cycles 1, 2, ..., 999, 0 (see
        /// OnTracert).
        /// </summary>
        uint m_uTracertSerial = 0;
        /// <summary>
        /// Verify scratch array. Outgoing messages are handed this same array, not a copy, and it
        /// is cleared and refilled before each use, so its bytes always belong to the most recent
        /// verified request.
        /// </summary>
        byte[] m_btVerifyBuffer = new byte[16];
        /// <summary>
        /// Staging area where OnCustom packs the message id and arguments before copying them
        /// behind the header.
        /// </summary>
        byte[] m_btCustomBuffer = new byte[1024];

        /// <summary>
        /// Keeps the core for every send and registers OnNetBeat for heartbeat events.
        /// </summary>
        public Requester(IGameCore core)
        {
            m_core = core;
            Events<SysEventNetHeartbeat>.AddListener(OnNetBeat);
        }

        /// <summary>
        /// Dispatches on the heartbeat type: type 1 sends a keep-alive, type 2 sends a tracert of
        /// type 0. A null event or any other type sends nothing.
        /// </summary>
        void OnNetBeat(SysEventNetHeartbeat beat)
        {
            if (beat == null)
            {
                return;
            }

            if (beat.HeartType == 1)
            {//正常心跳触发，发送心跳保持连接的包                
                OnHeatBeat();
            }
            else if (beat.HeartType == 2)
            {//疑似掉线触发，发送请求包，确认网络是否掉线
                OnTracert(0);
            }

        }

        public bool OnReady()
        {
            MessageClientReady proto = new MessageClientReady();            
            return m_core.SendMainMessage(proto);
        }

        //握手调用
        public bool OnRetEncode()
        {
            // The encode reply copies fxVerify's info and address, and fills a new 16-byte array
            // rather than the shared buffer with the encode verify code.
            MessageClientRetEncode proto = new MessageClientRetEncode();
            proto.Info = fxVerify.mbtInfo;
            proto.Address = fxVerify.miAddress;
            proto.Verify = new byte[16];
            fxVerify.GetRetEncodeVerify(ref proto.Verify);
            return m_core.SendMainMessage(proto);
        }

        public bool OnVerify()
        {
            MessageClientGetVerify proto = new MessageClientGetVerify();
            return m_core.SendMainMessage(proto);
        }

        public bool OnSpeech(string info)
        {
            MessageClientSpeech proto = new MessageClientSpeech();
            proto.Content = info;
            return m_core.SendMainMessage(proto);
        }

        public bool OnGetWorldInfo(int type, string strInfo = null) {
            MessageClientGetWorldInfo proto = new MessageClientGetWorldInfo();
            proto.InfoType = type;
            proto.Content = strInfo;
            return m_core.SendMainMessage(proto);
        }

        public bool OnChooseRole(string role_name)
        {
            // The select-role start log entry is written only when Config.useLoginLog is set, and
            // before the verify code is built or the message is sent.
            if (Config.useLoginLog) {
                Dictionary<string, string> pData = new Dictionary<string, string>();
                pData.Add("RoleName", role_name);
                LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_Select_role_begin, pData);
            }
            MessageClientChooseRole proto = new MessageClientChooseRole();
            proto.RoleName = role_name;
            // The message refers to the shared buffer itself, so the clear and fill below decide
            // the verify bytes it sends. Clearing first means no earlier request's bytes remain
            // where fxVerify does not write.
            proto.Verify = m_btVerifyBuffer;
            Array.Clear(m_btVerifyBuffer, 0, m_btVerifyBuffer.Length);
            fxVerify.GetChooseRoleVerify(role_name, ref proto.Verify);
            return m_core.SendMainMessage(proto);
        }
        public bool ReviveRole(string role_name)
        {
            MessageClientReliveRole proto = new MessageClientReliveRole();
            proto.RoleName = role_name;
            return m_core.SendMainMessage(proto);
        }

        public bool OnDeleteRole(string role_name)
        {
            var proto = new MessageClientDeleteRole();
            proto.RoleName = role_name;
            return m_core.SendMainMessage(proto);
        }

        /// <summary>
        /// Sends a target parsed from its text id together with the current message index. The
        /// verify code is computed from the same function id, target serial, index and target ident
        /// that are placed in the message.
        /// </summary>
        public bool OnSelectTarget(string object_ident, int func_id)
        {
            MessageClientSelectTarget proto = new MessageClientSelectTarget();
            proto.Target = ObjectID.FromString(object_ident);
            // Post-increment: if the counter is 5, the message carries 5 and the counter becomes
            // 6.
            proto.Index = m_nMsgIndex++;
            proto.Verify = m_btVerifyBuffer;
            proto.FuncID = func_id;
            Array.Clear(m_btVerifyBuffer, 0, m_btVerifyBuffer.Length);
            fxVerify.GetSelectVerify(proto.FuncID, (int)proto.Target.M_nSerial, proto.Index, (int)proto.Target.M_nIdent, ref proto.Verify);
            return m_core.SendMainMessage(proto);
        }

        /// <summary>
        /// Common path for the public login methods. Every login also carries the MD5 values
        /// reported by the property and record table singletons, and the role fields default to
        /// empty with Local 0.
        /// </summary>
        bool OnLogin(int version, int nLoginType, string account, string password, string loginString, string device_uid, int platform, string roleName = "", string roleInfo = "", int nLocal = 0,string verfiy = null)
        {
            MessageClientLogin proto = new MessageClientLogin();
            proto.Version = version;
            // With no verify string, fxVerify's login code goes into the shared buffer. Otherwise
            // the given string's bytes in Encoding.Default become the verify field, at whatever
            // length the string has.
            if (verfiy == null)
            {
                proto.Verify = m_btVerifyBuffer;
                Array.Clear(m_btVerifyBuffer, 0, m_btVerifyBuffer.Length);
                fxVerify.GetLoginVerify(ref proto.Verify);
            }
            else
            {
                proto.Verify = Encoding.Default.GetBytes(verfiy);
            }
            proto.Account = account;
            proto.Password = password;
            proto.LoginString = loginString;
            proto.LoginType = nLoginType;
            proto.Local = nLocal;
            proto.Device = device_uid;
            proto.PropMD5 = PropertyTables.Instance().GetMd5();
            proto.TableMd5 = RecordTables.Instance().GetMd5();
            proto.Platform = platform;
            proto.RoleName = roleName;
            proto.SceneInfo = roleInfo;
            return m_core.SendMainMessage(proto);
        }

        public bool OnLoginByString(string account, string login_string, string device_uid, int platform)
        {
            // Login type 2 with the version from fxVerify and an empty password. Null arguments
            // are passed on unchecked.
            return OnLogin(fxVerify.GetVersion(), 2, account, string.Empty, login_string, device_uid, platform);            
        }

        public bool OnLogin(string account, string password, string loginString, string device_uid, int platform)
        {
            // Login type 1 with the version from fxVerify. Null arguments are passed on unchecked.
            return OnLogin(fxVerify.GetVersion(), 1, account, password, loginString, device_uid, platform);
        }

        // 断线重连登陆
        public bool OnLoginReconnect(string account, string password, string validate_string, string device_uid, int platform, bool in_stub = false, string strRoleName = "", string strRoleInfo = "")
        {
            // Any null credential returns false before anything is built or sent. A null role name
            // or role info is replaced with an empty string instead.
            if (account == null || password == null || validate_string == null || device_uid == null)
                return false;
            if (strRoleName == null)
            {
                strRoleName = string.Empty;
            }
            if (strRoleInfo == null)
                strRoleInfo = string.Empty;

            int nLocal = 0;
            // in_stub is sent as Local 1; otherwise Local is 0.
            if (in_stub)
            {
                nLocal = 1;
            }

                // Reconnect uses login type 100. It is the only path that can send non-empty role
                // fields or Local 1.
                return OnLogin(fxVerify.GetVersion(), 100, account, password, validate_string, device_uid, platform
                    , strRoleName, strRoleInfo, nLocal);
        }

        public bool OnLoginByShield(string account, string password, string login_string, string device_uid, int platform)
        {
            // Like the reconnect path, this rejects null credentials. It sends the fixed version
            // 768 rather than fxVerify's version, with login type 4.
            if (account == null || password == null || login_string == null || device_uid == null)
                return false;

            return OnLogin(768, 4, account, password, login_string, device_uid, platform);
        }

        public bool OnLoginVerify(string account, string password, string verify, string device_uid, int platform)
        {
            // Login type 1 with the fixed version 768 and login string "0". The caller's verify
            // string replaces fxVerify's code, and a null verify falls back to that code.
            return OnLogin(768, 1, account, password, "0", device_uid, platform, string.Empty, string.Empty, 0, verify);
        }

        public bool OnCreateRole(int nIndex, string strRoleName, int nJob, int nSex, int nCamp)
        {
            MessageClientCreateRole proto = new MessageClientCreateRole();
            proto.Index = nIndex;
            proto.RoleName = strRoleName;
            proto.Job = nJob;
            proto.Sex = nSex;
            proto.Camp = nCamp;
            
            // The create-role start entry is logged after the fields are filled but before
            // sending, so it is recorded even if the send then fails.
            if (Config.useLoginLog) {
                Dictionary<string, string> pData = new Dictionary<string, string>();
                pData.Add("RoleName", strRoleName);
                LoginLogicLog.GetInstance().StartLog(LoginLogicLog.LogType.Login_create_role_begin, pData);
            }
            return m_core.SendMainMessage(proto);
        }

        //多开
        public bool OnCreateRole(int nIndex, string strRoleName, int nJob, int nSex, int nCamp,int lv)
        {
            // This overload sends a different message type that also carries a level, and it
            // writes no login log.
            MessageClientCreateRobotRole proto = new MessageClientCreateRobotRole();
            proto.Index = nIndex;
            proto.RoleName = strRoleName;
            proto.Job = nJob;
            proto.Sex = nSex;
            proto.Camp = nCamp;
            proto.Lv = lv;
            return m_core.SendMainMessage(proto);
        }
        public bool OnRequestMove(int nModel, float fsrcX, float fsrcZ, float fReqX, float fReqZ, float fHeight = 0, float fSpeed = 0)
        {
            MessageClientRequestMove proto = new MessageClientRequestMove();
            proto.IsStop = false;
            proto.Model = nModel;
            proto.SrcX = fsrcX;
            proto.SrcZ = fsrcZ;
            proto.DestX = fReqX;
            proto.DestZ = fReqZ;
            proto.Height = fHeight;
            proto.Speed = fSpeed;
            return m_core.SendMainMessage(proto);
        }

        public bool OnStopMove(float fReqX, float fReqY, float fReqZ, float fOri)
        {
            // Reuses the move message with IsStop set. The four values fill the source and
            // destination slots in order, so Y goes to SrcZ, Z to DestX and the orientation to
            // DestZ. Height and speed are left unset.
            MessageClientRequestMove proto = new MessageClientRequestMove();
            proto.IsStop = true;
            proto.Model = 0;    // not used
            proto.SrcX = fReqX;
            proto.SrcZ = fReqY;
            proto.DestX = fReqZ;
            proto.DestZ = fOri;
            return m_core.SendMainMessage(proto);
        }

        /// <summary>
        /// Packs a custom message by hand and sends it directly on the main net. First the message
        /// id (tag 2, int32) and each argument are written into m_btCustomBuffer. Then a new buffer
        /// of payload size plus m_nCustomHeadSize receives a header (tag 10, 16 verify bytes, the
        /// message index and the argument count), and the payload is copied behind it. Returns
        /// false when there is no main net or when header plus payload do not fit.
        /// </summary>
        public bool OnCustom(int nMSG, params object[] objects)
        {
            var net = m_core.GetMainNet();
            if (net == null)
                return false;


            StoreArchive ar = StoreArchive.Load(this.m_btCustomBuffer, m_btCustomBuffer.Length);
            // Starts at 1 because nMSG counts as an argument. For example, OnCustom(7, 3, "a")
            // ends with argCount 1 + 1 + 1 = 3.
            int argCount = 1;
            ar.WriteInt8(2);
            ar.WriteInt32(nMSG);

            for (var i = 0; i < objects.Length; ++i)
            {
                argCount += StoreObjectArg(ar, ref objects[i]);
            }

            // The offset after the last write is the payload length in bytes.
            int customDataOffset = ar.GetOffset();

            byte[] customData = ar.GetData();

            // For example, a 30-byte payload gives a 94-byte buffer.
            int totalSize = customDataOffset + m_nCustomHeadSize;
            byte[] buf = new byte[totalSize];

            ar = StoreArchive.Load(buf, totalSize);
            // The verify code covers the index before it is advanced, the argument count and the
            // packed payload bytes, so it must be computed before the post-increment below.
            Array.Clear(m_btVerifyBuffer, 0, m_btVerifyBuffer.Length);
            fxVerify.GetCustomVerify(m_nMsgIndex, argCount, customData, customDataOffset, ref this.m_btVerifyBuffer);
            ar.WriteInt8(10);
            // Written without a length prefix, so the receiver sees the verify bytes directly
            // after the tag.
            ar.WriteUserDataNoLen(this.m_btVerifyBuffer);
            ar.WriteInt32(this.m_nMsgIndex++);
            ar.WriteInt16(argCount);

            // Final message length: the end of the header plus the payload length.
            int offset = ar.GetOffset() + customDataOffset;
            if (offset > totalSize)
            {
                SysLogHelper.OnLog(2, "custom head size to lower.");
                return false;
            }

            // The payload goes directly after the header. Any spare bytes past offset are never
            // sent, because Send stops at offset.
            Array.Copy(customData, 0, buf, ar.GetOffset(), customDataOffset);
            return net.Send(buf, 0, offset);
        }

        /// <summary>
        /// Writes one argument as a type tag and a value, and returns how much it adds to the
        /// argument count. A scalar, string, WideStr or ObjectID adds 1. A VarList adds its own
        /// count, because its items are written with their own tags and no count prefix, which
        /// flattens them into the arguments. Matching is on the exact runtime type, so bool or any
        /// other type is logged, writes nothing and adds 0. A null argument throws at GetType.
        /// </summary>
        int StoreObjectArg(StoreArchive ar, ref object o)
        {
            int size = 1;
            Type type = o.GetType();
            if (type == typeof(int))
            {
                ar.WriteInt8(2);
                ar.WriteInt32((int)o);
            }
            else if (type == typeof(long))
            {
                ar.WriteInt8(3);
                ar.WriteInt64((long)o);
            }
            else if (type == typeof(float))
            {
                ar.WriteInt8(4);
                ar.WriteFloat((float)o);
            }
            else if (type == typeof(double))
            {
                ar.WriteInt8(5);
                ar.WriteDouble((double)o);
            }
            else if (type == typeof(string))
            {
                ar.WriteInt8(6);
                ar.WriteString((string)o);
            }
            else if (type == typeof(WideStr))
            {
                ar.WriteInt8(7);
                ar.WriteWideStr(((WideStr)o).Content);
            }
            else if (type == typeof(ObjectID))
            {
                ar.WriteInt8(8);
                ar.WriteObject((ObjectID)o);
            }
            else if (type == typeof(VarList))
            {
                VarList varList = (VarList)o;
                size = varList.GetCount();
                StoreVarListWithoutNum(ar, varList);
            }
            else
            {
                SysLogHelper.OnLog(2, "custom data type error.");
                size = 0;
            }

            return size;
        }

        // 1:如果这里有修改的话，请确保一下msg的构造能兼容。
        public bool StoreVarlist(StoreArchive ar, VarList args)
        {
            // The item count is written with the 8-bit writer, followed by the same tagged items
            // StoreVarListWithoutNum writes. A failed write at either stage returns false.
            if (!ar.WriteInt8(args.GetCount()))
            {
                return false;
            }
             
            return StoreVarListWithoutNum(ar, args);
        }

		/// <summary>
		/// Writes each item as a VarType tag followed by its value, and an empty list writes
		/// nothing and returns true. The first failed write returns false, leaving the items before
		/// it already in the archive. Booleans go out as int32 1 or 0. An unsupported item type
		/// throws InvalidCastException instead of returning false.
		/// </summary>
		public bool StoreVarListWithoutNum(StoreArchive ar, VarList args)
		{
			for (int i = 0, num = args.GetCount(); i < num; ++i)
			{
				switch(args.GetType(i))
				{
					case VarType.VT_BOOL:
                    {
						if (!ar.WriteInt8((int)VarType.VT_BOOL))
                            return false;
						if (!ar.WriteInt32( args.GetBool(i) ? 1 : 0 ))
                            return false;
						break;
                    }
					case VarType.VT_INT32:
                    {
						if (!ar.WriteInt8((int)VarType.VT_INT32))
                            return false;
						if (!ar.WriteInt32(args.GetInt32(i)))
                            return false;
						break;
                    }
					case VarType.VT_INT64:
                    {
						if (!ar.WriteInt8((int)VarType.VT_INT64))
                            return false;
						if (!ar.WriteInt64(args.GetInt64(i)))
                            return false;
						break;
                    }
					case VarType.VT_F32:
                    {
						if (!ar.WriteInt8((int)VarType.VT_F32))
                            return false;
						if (!ar.WriteFloat(args.GetFloat(i)))
                            return false;
						break;
                    }
					case VarType.VT_F64:
                    {
						if (!ar.WriteInt8((int)VarType.VT_F64))
                            return false;
						if (!ar.WriteDouble(args.GetDouble(i)))
                            return false;
						break;
                    }
					case VarType.VT_STRING:
                    {
						if (!ar.WriteInt8((int)VarType.VT_STRING))
                            return false;
						if (!ar.WriteString(args.GetString(i)))
                            return false;
						break;
                    }
					case VarType.VT_WIDESTR:
                    {
						if (!ar.WriteInt8((int)VarType.VT_WIDESTR))
                            return false;
						if (!ar.WriteWideStr(args.GetWideStr(i)))
                            return false;
						break;
                    }
					case VarType.VT_OBJECT:
                    {
						if (!ar.WriteInt8((int)VarType.VT_OBJECT))
                            return false;
						if (!ar.WriteObject(args.GetObject(i)))
                            return false;
						break;
                    }
					default:
						throw new InvalidCastException("var type not support when store data");
				}
			}
			return true;
		}

		#region KeepAlive

		/// <summary>
		/// 客户端向服务器端发送心跳包，保持连接
		/// </summary>
		/// <returns></returns>
		public bool OnHeatBeat()
		{
			// OnNetBeat calls this for heartbeat type 1, and it can also be called directly.
			MessageClientHeartbeat proto = new MessageClientHeartbeat();
			
			return m_core.SendMainMessage(proto);			
		}


		/// <summary>
		/// 通过ping来判断是否还有网络连接
		/// </summary>
		/// <param name="uType"></param>
		/// <returns></returns>
		public bool OnTracert(uint uType = 0)
		{ 
             MessageClientTracert proto = new MessageClientTracert();
			 
             // Ticks are 100 ns, so dividing by 10000 gives milliseconds. Masking to the low 28
             // bits makes the value wrap about every 74.5 hours (2^28 ms).
             // MessageServerMsgTraceRT.Load uses the same formula to work out CostTime.
             proto.Timestamp = (uint)((DateTime.Now.Ticks/10000) & 0xFFFFFFF);

			 proto.TraceType = uType;
			 
			 // Pre-increment and then modulo: from 999 the serial becomes 1000 % 1000 = 0, then 1
			 // on the next call.
			 m_uTracertSerial = (++m_uTracertSerial) % 1000;
			 
			 proto.Serial = m_uTracertSerial;
             
			 return m_core.SendMainMessage(proto);

		}
		#endregion
	}
}
