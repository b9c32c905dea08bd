/*
 * Maps game objects registered by integer id or by name to running visual behaviors, and advances
 * those behaviors each tick. A request looks the object up and builds a behavior through
 * CreateBehavior. If the behavior is not already finished, it is appended to that object's list.
 * m_indexRunningBehaivors holds the objects in the order their lists were created, so Step walks
 * them by index. Removing an object drops its list and calls Finish on each tracked behavior. The
 * id and name tables are separate, but both feed the same running tables keyed by GameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;

namespace Galletro.Client.Logic
{
    public class GameVisualObjectController : IGameVisualController
    {
        private Dictionary<int, GameObject> m_dictIdObjects = new Dictionary<int, GameObject>();
        private Dictionary<string, GameObject> m_dictNameObjects = new Dictionary<string, GameObject>();
        /// <summary>
        /// Each GameObject has at most one list. A list stays in place even when Step empties it,
        /// until the object is removed.
        /// </summary>
        private Dictionary<GameObject, List<IGameBehavior>> m_dictRunningBehaivors = new Dictionary<GameObject, List<IGameBehavior>>();
        /// <summary>
        /// Mirrors the keys of m_dictRunningBehaivors for indexed iteration. Both must change
        /// together, or Step's dictionary lookup throws.
        /// </summary>
        private List<GameObject> m_indexRunningBehaivors = new List<GameObject>();

        /// <summary>
        /// Packs flag, duration and the text switch into a state-change argument and routes it as
        /// EM_VISUAL_BEHAVIOR_STATE; an unknown id does nothing.
        /// </summary>
        public void OnSetUIState(int nControlId, int nFlag, int nDuration = 0, bool bAppendText = false)
        {
            VisualBehaviorStateChange args = new VisualBehaviorStateChange();
            args.Flag = nFlag;
            args.Duration = nDuration;
            args.ShowTime = bAppendText;
            OnVisualObjectBehavior(nControlId, (int)EmVisualBehaviorId.EM_VISUAL_BEHAVIOR_STATE, args);
        }

        public void OnSetUIState(string strName, int nFlag, int nDuration = 0, bool bAppendText = false)
        {
            VisualBehaviorStateChange args = new VisualBehaviorStateChange();
            args.Flag = nFlag;
            args.Duration = nDuration;
            args.ShowTime = bAppendText;
            OnVisualObjectBehavior(strName, (int)EmVisualBehaviorId.EM_VISUAL_BEHAVIOR_STATE, args);
        }

        /// <summary>
        /// An unknown object id, an unbuilt behavior or failed initialisation returns silently. A
        /// behavior already finished at creation is not tracked, so it is never stepped.
        /// </summary>
        public void OnVisualObjectBehavior(int nVisualId, int nBehaviorId, IGameBehaviorArgs args)
        {
            GameObject goFind = null;
            if (m_dictIdObjects.TryGetValue(nVisualId, out goFind))
            {
                IGameBehavior ret = CreateBehavior(goFind, nBehaviorId, args);
                if (null == ret)
                    return;

                if (false == ret.IsFinish())
                {
                    List<IGameBehavior> listBehaivors = null;
                    if (!m_dictRunningBehaivors.TryGetValue(goFind, out listBehaivors))
                    {
                        listBehaivors = new List<IGameBehavior>();
                        m_indexRunningBehaivors.Add(goFind);
                        m_dictRunningBehaivors.Add(goFind, listBehaivors);
                    }
                    listBehaivors.Add(ret);
                }
            }
        }

        /// <summary>
        /// Same flow as the id overload, but looked up in the name table. An object registered
        /// under both an id and a name shares one running list.
        /// </summary>
        public void OnVisualObjectBehavior(string strName, int nBehaviorId, IGameBehaviorArgs args)
        {
            GameObject goFind = null;
            if (m_dictNameObjects.TryGetValue(strName, out goFind))
            {
                IGameBehavior ret = CreateBehavior(goFind, nBehaviorId, args);
                if (null == ret)
                    return;

                if (false == ret.IsFinish())
                {
                    List<IGameBehavior> listBehaivors = null;
                    if (!m_dictRunningBehaivors.TryGetValue(goFind, out listBehaivors))
                    {
                        listBehaivors = new List<IGameBehavior>();
                        m_indexRunningBehaivors.Add(goFind);
                        m_dictRunningBehaivors.Add(goFind, listBehaivors);
                    }
                    listBehaivors.Add(ret);
                }
            }
        }

        /// <summary>
        /// Re-registering an id replaces the object but leaves behaviors running on the old one.
        /// </summary>
        public void RegisterGameObject(int nId, GameObject go)
        {
            m_dictIdObjects[nId] = go;
        }

        /// <summary>
        /// Drops the object from both running tables, so Step no longer visits it, then finishes
        /// each behavior. An unregistered id is ignored. The name table keeps any name that points
        /// to the same object.
        /// </summary>
        public void RemoveGameObject(int nId)
        {
            GameObject goFind = null;
            if (m_dictIdObjects.TryGetValue(nId, out goFind))
            {
                m_dictIdObjects.Remove(nId);
                List<IGameBehavior> listBehaivors = null;
                if (m_dictRunningBehaivors.TryGetValue(goFind, out listBehaivors))
                {
                    m_dictRunningBehaivors.Remove(goFind);
                    m_indexRunningBehaivors.Remove(goFind);
                    for (int i = 0; i < listBehaivors.Count; ++i)
                    {
                        listBehaivors[i].Finish();
                    }
                }
            }
        }

        public void RegisterGameObject(string strName, GameObject go)
        {
            m_dictNameObjects[strName] = go;
        }

        public void RemoveGameObject(string strName)
        {
            GameObject goFind = null;
            if (m_dictNameObjects.TryGetValue(strName, out goFind))
            {
                m_dictNameObjects.Remove(strName);
                List<IGameBehavior> listBehaivors = null;
                if (m_dictRunningBehaivors.TryGetValue(goFind, out listBehaivors))
                {
                    m_dictRunningBehaivors.Remove(goFind);
                    m_indexRunningBehaivors.Remove(goFind);
                    for (int i = 0; i < listBehaivors.Count; ++i)
                    {
                        listBehaivors[i].Finish();
                    }
                }
            }
        }

        /// <summary>
        /// Only EM_VISUAL_BEHAVIOR_STATE is built. Any other id yields null, as does a state
        /// behavior whose Initilize rejects args.
        /// </summary>
        private IGameBehavior CreateBehavior(GameObject go, int nBehaviorId, IGameBehaviorArgs args)
        {
            switch ((EmVisualBehaviorId)nBehaviorId)
            {
                 case EmVisualBehaviorId.EM_VISUAL_BEHAVIOR_STATE:
                    {
                        GameBehaviorState behavior = new GameBehaviorState();
                        behavior.Go = go;
                        if (behavior.Initilize(args))
                            return behavior;
                        else
                            return null;
                    }
            }

            return null;
        }

        /// <summary>
        /// Lists are walked backwards so RemoveAt does not shift entries not yet stepped. For
        /// example, with three behaviors where the last finishes, index 2 is removed and indices 1
        /// and 0 still run.
        /// </summary>
        public void Step(int nTick)
        {
            for (int i = 0; i < m_indexRunningBehaivors.Count; ++i)
            {
                List<IGameBehavior> listBehaivors = m_dictRunningBehaivors[m_indexRunningBehaivors[i]];
                for (int j = listBehaivors.Count - 1; j >= 0; --j)
                {
                    listBehaivors[j].Step(nTick);

                    if (listBehaivors[j].IsFinish())
                        listBehaivors.RemoveAt(j);
                }
            }
        }
    }
}
