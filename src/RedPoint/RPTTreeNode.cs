/*
 * Defines a generic red-point tree node. Nodes are wired up by Init(parent, index), hold their
 * children in a fixed-size array, and derive ShowRed either from their own value (leaves) or from
 * the OR of their children. Refreshing is deferred: ForceRefresh queues one reusable TaskInfo per
 * node with RedPointTiperManager, which later calls Evaluate, and overrides of OnEvaluate normally
 * call Update. Setting ShowRed reports to powerTipAction and then runs OnAction, which tells the
 * parent through EffectByChild and refreshes this node's panel. A change therefore climbs the tree
 * one queued evaluation per level.
 */
using System;

namespace RedPoint
{
    /// <summary>
    /// 红点树节点
    /// </summary>
    public class RPTTreeNode
    {
        /// <summary>
        /// Slot count fixed by Init or InitChildList; -1 means Init allocated no child array.
        /// </summary>
        private int maxChildCount;
        private RPTTreeNode parent;
        private RPTTreeNode[] childList;
        private int index;
        /// <summary>
        /// Receives (childIndex, child ShowRed) from ForceRefreshChild; set by SetPanelAction and
        /// cleared on Release.
        /// </summary>
        protected Action<int, bool> panelRefreshAction;
        private RedPointTiperManager.TaskInfo task;
        /// <summary>
        /// Set by RedPointTiperManager.RegistRedPointTipper. Nodes that were never registered leave
        /// it null and skip power-tip reporting.
        /// </summary>
        public Action<RedPointTiperManager.RedPointTippperKind, CRoleObject.FuncType, int, bool> powerTipAction;
        public int Index { get { return index; } }
        public bool ShowRed
        {
            get { return red; }
            // The setter runs even when the value is unchanged, so every Update re-notifies the
            // power tip, the parent and the panel.
            set
            {
                red = value;
                if (powerTipAction != null)
                {
                    powerTipAction(redPointType, funcType, index, red);
                }

                Action();
            }
        }

        private bool weakRed;
        private bool red;
        public CRoleObject.FuncType funcType;
        public RedPointTiperManager.RedPointTippperKind redPointType;

        public RPTTreeNode() { }

        public void Init(RPTTreeNode parent, int index, int maxChildCount = -1)//_count_第二层是子节点个数，其他层是-1
        {
            if (maxChildCount >= 0)
            {
                childList = new RPTTreeNode[maxChildCount];
            }
            this.maxChildCount = maxChildCount;
            this.parent = parent;
            this.index = index;
            // OnInit runs before SetListeners, so overrides can build their children and register
            // before any listener requests a refresh.
            OnInit();

            SetListeners();
        }

        //内存有移除
        public void Release()
        {
            // The override's own teardown runs first, then listeners are removed, then children
            // are released depth first.
            OnRelease();
            UnsetListeners();

            parent = null;
            panelRefreshAction = null;
            if (childList != null)
            {
                for (int i = 0; i < GetChildCount(); i++)
                {
                    RPTTreeNode node = GetChild<RPTTreeNode>(i);
                    if (node != null)
                    {
                        node.Release();
                        node = null;
                    }
                }
            }
        }

        public void Evaluate()
        {
            OnEvaluate();
        }

        public void Update(bool real)
        {
            OnUpdate(real);
        }

        public void Action()
        {
            OnAction();
        }

        public void RefreshPanel()
        {
            OnRefreshPanel();
        }

        public void EffectByChild(int childIndex)
        {
            OnEffectByChild(childIndex);
        }

        public void SetPanelAction(Action<int, bool> panelAction = null)//_set_on_panel_fresh_
        {
            panelRefreshAction = panelAction;
        }

        public void ForceRefresh()
        {
            OnRrefresh();
        }

        public void ForceRefreshAllChild()//_force_子节点刷新最上极点则不用
        {
            if (childList == null)
            {
                return;
            }

            for (int i = 0; i < childList.Length; i++)
            {
                ForceRefreshChild(i);
            }
        }

        public void ForceRefreshChild(int childIndex)
        {
            // An out-of-range index or an empty slot is ignored without any message.
            if (childList == null || childList.Length <= childIndex || childList[childIndex] == null)
            {
              
                return;
            }

            childList[childIndex].RefreshPanel();
            if (panelRefreshAction != null)
            {
                panelRefreshAction(childIndex, childList[childIndex].ShowRed);
            }
        }

        public RPTTreeNode AddChild(RPTTreeNode node, int childIndex)
        {
            // Needs InitChildList or a non-negative maxChildCount first. childIndex itself is not
            // range-checked, so an index at or past the slot count throws.
            if (childList == null || (maxChildCount >= 0 && childList.Length > maxChildCount))
            {
                LogSystem.LogError("**BT** exceeding child count");
                return this;
            }

            childList[childIndex] = node;
            return this;
        }

        public int GetChildCount()
        {
            // Throws when no child array exists, so callers check childList first, as Release
            // does.
            return childList.Length;
        }

        public bool IsIndexValid(int index)
        {
            return index >= 0 && index < childList.Length;
        }

        public T GetChild<T>(int index) where T : RPTTreeNode
        {
            if (childList == null || index < 0 || index >= childList.Length || childList[index] == null)
            {
                return null;
            }

            return (T)childList[index];
        }

        #region virtual methods
        protected virtual void OnInit() { }
        protected virtual void OnRelease() { }
        /// <summary>
        /// Adds this node's task to the manager's queue. Several calls before the evaluation runs
        /// still queue it only once.
        /// </summary>
        protected virtual void OnRrefresh()
        {
            AddTask();
        }
        protected virtual void OnEvaluate() { }
        protected virtual void OnUpdate(bool real)
        {
            // A node without a child array is a leaf and takes real directly.
            if (childList == null) // leaf
            {
                ShowRed = real;
                return;
            }

            // Starts from the node's own value and stops at the first red child: real false with
            // children [false, empty, true] yields true on the third step.
            bool anyRed = real;
            for (int i = 0; i < childList.Length; i++)
            {
                if (childList[i] == null)
                {
                    continue;
                }

                anyRed |= childList[i].ShowRed;
                if (anyRed)
                {
                    break;
                }
            }

            ShowRed = anyRed;
        }
        protected virtual void OnAction()
        {
            // Roots have no parent, so the change stops climbing here.
            if (parent != null)
            {
                parent.EffectByChild(index);
            }
            RefreshPanel();
        }

        protected virtual void OnRefreshPanel() { }
        protected virtual void OnEffectByChild(int childIndex) { }

        protected virtual void SetListeners() { }
        protected virtual void UnsetListeners() { }
        #endregion virtual method end

        #region internal methods

        protected void InitChildList(int count)
        {
            if (childList != null)
            {
                return;
            }

            childList = new RPTTreeNode[count];
            maxChildCount = count;
        }

        private void AddTask()
        {
            // Created once per node and reused, so its inQue flag tells whether this node is
            // already waiting.
            if (task == null)
            {
                task = new RedPointTiperManager.TaskInfo();
                task.tipper = this;
                task.inQue = false;
            }

            // inQue is set by the manager's AddTask and cleared only after the node has been
            // evaluated.
            if (!task.inQue)
            {
                Instance.Get<RedPointTiperManager>().AddTask(task);
            }
        }

        #endregion internal methods end
    }
}
