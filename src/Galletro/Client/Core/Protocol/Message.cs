/*
 * Defines the attributes that tag message classes with numeric ids, a generic base that reads that
 * id once per class, and factories that map ids to message types. TMessageFctory<T> scans every
 * type in the loaded assemblies for attribute T, creates each match to ask its MsgId, and keeps an
 * id-to-type table that CreateMessage uses. ServerMsgFactory wraps the server-attribute factory
 * with one cache slot per id: DestoryMessage clears an instance and parks it, and the next
 * CreateMessage for that id hands it back instead of building a new one. RawDataMessage carries
 * the unread tail of an archive as raw bytes.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core.Protocol
{
    /// <summary>
    /// Marks a message class with its id; AllowMultiple is false, and the two subclasses below let
    /// a factory pick one direction's messages by attribute type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class MessageAttribute : Attribute
    {
        private int m_nMsgId;
        private bool m_bEnabled  ; //default enabled

        public MessageAttribute(int nMsgId, bool bEnable = true)
        {
            m_nMsgId = nMsgId;
            m_bEnabled = bEnable;
        }

        public int GetMessageId()
        {
            return m_nMsgId;
        }

        public bool IsEnabled() { return m_bEnabled; }
    }
    public class ServerMessageAttribute : MessageAttribute
    {
        public ServerMessageAttribute(int nMsgId, bool bEnable = true)
            : base(nMsgId, bEnable){}
    }
    
    public class ClientMessageAttribute : MessageAttribute
    {
        public ClientMessageAttribute(int nMsgId, bool bEnable = true)    
            : base(nMsgId, bEnable){}
    }

    public class MessageException : Exception
    {
        string m_strMessage;


        public MessageException(string msg)
        {
            m_strMessage = msg;
        }
        /// <summary>
        /// Returns only the text given to the constructor, so the logged form has no type name or
        /// stack trace.
        /// </summary>
        public override String ToString()
        {
            return m_strMessage;
        }
    }

    /// <summary>
    /// The self-referencing constraint gives each message class its own closed generic type, and so
    /// its own ms_msgId cache.
    /// </summary>
    public abstract class TMessageBase<T> : IMessage
        where T : TMessageBase<T>
    {
        protected TMessageBase()
        {
        }

        /// <summary>
        /// -1 means the id has not been looked up yet; once a non-negative attribute id is read, it
        /// is cached and later reads skip reflection.
        /// </summary>
        static int ms_msgId = -1; // init with -1

        public static int MessageID
        {
            get
            {
                if (ms_msgId < 0)
                {
                    Type t = typeof(T);
                    // Searches T and its base classes; ServerMessage and ClientMessage attributes
                    // both match because they derive from MessageAttribute.
                    object[] attributes = t.GetCustomAttributes(typeof(MessageAttribute), true);

                    if (attributes == null || attributes.Length == 0)
                    {
                        throw new MessageException("Message must has Message Attribute");
                    }
                    MessageAttribute att = attributes[0] as MessageAttribute;
                    if (att == null)
                    {
                        throw new MessageException("Message not found Message Attribute");
                    }
                    ms_msgId = att.GetMessageId();
                }

                return ms_msgId;
            }
        }

        /// <summary>
        /// 虚函数，每个类都可以重定义
        /// </summary>
        public virtual bool Load(LoadArchive ar)
        {
            // Base versions return false, so a type that doesn't override Load or Store reports
            // that it cannot read or write.
            return false;
        }
        /// <summary>
        /// 虚函数，每个类都可以重定义
        /// </summary>
        public virtual bool Store(StoreArchive ar)
        {
            return false;
        }

        /// <summary>
        /// 获得信息ID
        /// </summary>
        public int MsgId()
        {
            // Instance route to the static id; the factories call this on an object because they
            // hold only IMessage.
            return MessageID;
        }
    }

    /// <summary>
    /// T is the attribute type used to select message classes, e.g. ServerMessageAttribute in
    /// ServerMsgFactory.
    /// </summary>
    public class TMessageFctory<T> : IMessageFactory
    {
        Dictionary<int, Type> m_dictMsgTypes = new Dictionary<int, Type>();

        public TMessageFctory() 
        {
            RegisterAllMessages();
        }

        public IMessage CreateMessage(int nMsgId)
        {


            Type tp = null;
            if (m_dictMsgTypes.TryGetValue(nMsgId, out tp))
            {
                // Each call builds a fresh instance through the parameterless constructor; an
                // unknown id returns null.
                return (IMessage)Activator.CreateInstance(tp);
            }
            return null;
        }
        /// <summary>
        /// 销毁消息
        /// </summary>
        /// <param name="pMessage"></param>
        public virtual void DestoryMessage(IMessage pMessage)
        {
        }

        private void RegisterAllMessages()
        {
            //1找到所有的消息类型
            //2生成对象，调用接口得到ID
            //3将ID与类型保存到TMessageFcatory

            Type[] ArrayTypes;
            System.Reflection.Assembly[] assemblys = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblys)
            {
                ArrayTypes = assembly.GetTypes();
                foreach (var type in ArrayTypes)
                {
                    if (type == null) continue;
                    // inherit is true, so a class deriving from an attributed message also matches
                    // and is registered under whatever id its MsgId returns.
                    object[] attributes = type.GetCustomAttributes(typeof(T), true);
                    if (attributes == null || attributes.Length == 0) continue;
                    // An instance is created only to ask its id, so each matched type needs a
                    // public parameterless constructor.
                    IMessage pMessage = (IMessage)Activator.CreateInstance(type);
                    if (pMessage == null) continue;

                    RegisterMessage(pMessage.MsgId(), type);
                }
            }
        }

        bool RegisterMessage(int nMsgID, Type tp)
        {
            // The first type registered for an id stays; later ones are logged and skipped, so
            // which one stays follows assembly and type enumeration order.
            if (m_dictMsgTypes.ContainsKey(nMsgID))
            {
                SysLogHelper.OnLog(2,string.Format("repeat message(id:{0} name:{1}", nMsgID, tp.Name));
                return false;
            }
            m_dictMsgTypes.Add(nMsgID, tp);
            return true;
        }
    }

    public class ServerMsgFactory : IMessageFactory
    {
        TMessageFctory<ServerMessageAttribute> m_pFactory = new TMessageFctory<ServerMessageAttribute>();

        /// <summary>
        /// Holds at most one parked instance per id; DestoryMessage fills an entry and
        /// CreateMessage empties it.
        /// </summary>
        Dictionary<int, IMessage> m_pCaches = new Dictionary<int, IMessage>();

        public ServerMsgFactory() 
        { }

        //要求处理线程安全
        public IMessage CreateMessage(int nMsgId)
        {
            IMessage pMsg = null;
            if (this.m_pCaches.TryGetValue(nMsgId, out pMsg))
            {
                if (pMsg != null)
                {
                    // Removing the entry hands the object to the caller, so it is not handed out
                    // again until it is destroyed again.
                    this.m_pCaches.Remove(nMsgId);

                    return pMsg;

                    
                }
            }
            return m_pFactory.CreateMessage(nMsgId);
        }


        //要求处理线程安全
        public void DestoryMessage(IMessage pMsg)
        {
            if (pMsg != null)
            {
                IReleaseAble releasable = pMsg as IReleaseAble;
                if(releasable!=null)
                {
                    // Released before parking so the cached object keeps no data from its last
                    // use.
                    releasable.Release();
                }

                // Indexer assignment overwrites any instance already parked for this id, leaving
                // only the latest.
                this.m_pCaches[pMsg.MsgId()] = pMsg;
            }
        }
    }

    public class RawDataMessage : IMessage
    {
        public byte[] RawData;
        public int Size;

        public bool Load(LoadArchive ar)
        {
            // Takes everything after the current offset; e.g. length 100 and offset 12 give 88
            // bytes.
            Size = ar.GetLength() - ar.GetOffset();
            RawData = new byte[Size];
            ar.ReadUserDataNoLen(ref RawData, Size);
            return true;
        }
        public bool Store(StoreArchive ar)
        {
            return ar.WriteUserDataNoLen(RawData);
        }
        public int MsgId()
        {
            // Returns 0 directly; the class has no message attribute, so the factory scan does not
            // register it.
            return 0;
        }
    }
}
