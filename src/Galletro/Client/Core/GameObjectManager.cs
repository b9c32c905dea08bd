/*
 * Keeps game objects in a dictionary keyed by their ident string and keeps each object's stored
 * ident and hash in step with its key. Add, remove and swap check the ident, catch exceptions, log
 * them through SysLogHelper and report failure as false rather than throwing. The OnRemoveObject
 * callback runs for each object that leaves through RemoveObject or ClearObjects. It runs before
 * the dictionary entry is dropped, so a handler can still look the object up.
 */
using System.Collections.Generic;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
    public class GameObjectManager
    {
        public delegate void EventRemoveObject(IGameObject obj);

        private Dictionary<string, IGameObject> m_dictObject = new Dictionary<string, IGameObject>();

        /// <summary>
        /// If this throws inside RemoveObject, the entry stays in place and RemoveObject returns
        /// false.
        /// </summary>
        public EventRemoveObject OnRemoveObject { get; set; }

        /// <summary>
        /// A null ident makes ContainsKey throw; that is caught, logged and reported as not found.
        /// </summary>
        public bool FindObject(string ident)
        {
            try
            {
                // 没有包含obj
                if (!m_dictObject.ContainsKey(ident))
                {
                    return false;
                }
            }
            catch(System.Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
                return false;
            }

            return true;
        }

        public virtual bool AddObject(string ident, IGameObject obj)
        {
            // Empty idents are rejected the same way as null ones.
            if (ident == null || obj == null || ident.Length == 0)
            {
                SysLogHelper.OnLog(1, "obj or ident null");
                return false;
            }

            try
            {
                // The ident and hash are written before the duplicate check, so an object rejected
                // as a duplicate still carries the new ident and hash.
                obj.SetIdent(ident);
                obj.SetHash(Tools.GetHashValueCase(ident));

                if (m_dictObject.ContainsKey(ident))
                {
                    SysLogHelper.OnLog(1, "AddObject error: dictory contains key");
                    return false;
                }

                m_dictObject.Add(ident, obj);
            }
            catch(System.Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
                return false;
            }
            return true;
        }

        public bool RemoveObject(string ident)
        {
            if (ident == null || ident.Length == 0)
            {
                return false;
            }

            try
            {
                IGameObject obj = null;
                if (!m_dictObject.TryGetValue(ident, out obj))
                {
                    return false;
                }

                if (OnRemoveObject != null)
                {
                    // Called while the object is still in the dictionary.
                    OnRemoveObject(obj);
                }

                m_dictObject.Remove(ident);
            }
            catch(System.Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
                return false;
            }

            return true;
        }

        /// <summary>
        /// The ident and hash stored on the two objects are exchanged. The dictionary entries
        /// are swapped to match, so firstIdent then finds secondObj.
        /// </summary>
        public bool SwapIdent(string firstIdent, string secondIdent)
        {
            if (firstIdent == null || secondIdent == null || firstIdent.Length == 0 || secondIdent.Length == 0)
            {
                return false;
            }

            try
            {
                IGameObject firstObj = null;
                IGameObject secondObj = null;
                if (!m_dictObject.TryGetValue(firstIdent, out firstObj))
                {
                    return false;
                }

                if (!m_dictObject.TryGetValue(secondIdent, out secondObj))
                {
                    return false;
                }

                if (firstObj == null || secondObj == null)
                {
                    return false;
                }

                // Example: with "a" mapped to A and "b" mapped to B, A ends with ident "b" and B
                // with "a", and the dictionary maps "a" to B and "b" to A. If both idents are
                // equal, the same object is simply rewritten with its own ident.
                secondObj.SetIdent(firstIdent);
                secondObj.SetHash(Tools.GetHashValueCase(firstIdent));

                firstObj.SetIdent(secondIdent);
                firstObj.SetHash(Tools.GetHashValueCase(secondIdent));

                // Assigning through the indexer overwrites existing keys, so no entry is added or
                // removed and the count is unchanged.
                m_dictObject[firstIdent] = secondObj;
                m_dictObject[secondIdent] = firstObj;
            }
            catch(System.Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
                return false;
            }

            return true;
        }

        public void ClearObjects()
        {
            // There is no exception handling here: a throwing handler stops the loop and leaves
            // the dictionary uncleared.
            if (OnRemoveObject != null)
            {
                foreach (var obj in m_dictObject.Values)
                {
                    OnRemoveObject(obj);
                }
            
            }
            m_dictObject.Clear();
        }

        /// <summary>
        /// Returns null for an empty or unknown ident; a plain miss is not logged.
        /// </summary>
        public IGameObject GetObject(string ident)
        {
            if (ident == null || ident.Length == 0)
                return null;

            try
            {
                IGameObject obj = null;
                if (!m_dictObject.TryGetValue(ident, out obj))
                    return null;

                return obj;

            }
            catch(System.Exception e)
            {
                SysLogHelper.OnLog(1, e.ToString());
            }
            return null;
        }

        public int ObjectCount()
        {
            return m_dictObject.Count;
        }

        /// <summary>
        /// Keys are appended to whatever result already holds, because it is not cleared first. A
        /// null result is ignored.
        /// </summary>
        public void GetObjectKeys(ref VarList result)
        {
            if (result == null)
            {
                return;
            }

            var keys = m_dictObject.Keys;
            foreach (var key in keys)
            {
                result.AddString(key);
            }

        }

        /// <summary>
        /// Enumeration stops at the first pair for which the predicate returns true, so this also
        /// works as a search. The predicate must not add or remove objects, since that would
        /// invalidate the dictionary enumerator.
        /// </summary>
        public void Foreach(System.Func<string, IGameObject, bool> prep)
        {
            foreach (var pair in m_dictObject)
            {
                if (prep(pair.Key, pair.Value))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Returns a copy, so later adds and removes do not change the returned list.
        /// </summary>
        public List<IGameObject> GetObjectList()
        {
            return new List<IGameObject>(m_dictObject.Values);
        }
    }
}
