/*
 * Tracks apprentices whose test time has ended and whose reward has not been claimed. It collects
 * their names in fightList and moves names to figthedList once they stop qualifying. Record events
 * are ignored until the first CorrectionTime callback. That callback unsubscribes itself, enables
 * handling and replays every existing fight record as UPDATE. A record that has not expired yet
 * starts a named delay timer, which adds the name when it fires if the reward is still unclaimed.
 * The point is on exactly when fightList is non-empty.
 */
using System.Collections.Generic;

namespace RedPoint
{
    /// <summary>
    /// 师傅死亡时间结束提示
    /// </summary>
    public class MATestingRedPointTipper : RPTTreeNode
    {
        public List<string> fightList;                      //- 可战傅名字
        public List<string> figthedList;                    //- 已战师傅名字
        /// <summary>
        /// Names of every timer started, kept so that OnRelease can destroy them.
        /// </summary>
        private List<string> timeDelayList;                 //- 计算时间红点玩家名字缓存
        /// <summary>
        /// Counter that makes each timer name unique, such as MATesting0 then MATesting1. It is
        /// reset to 0 only on release.
        /// </summary>
        private int mineIndex;                              //- 记录次数
        /// <summary>
        /// Stays false until the first time correction arrives. Until then, record callbacks return
        /// early.
        /// </summary>
        private bool isInited;                              //- 登录延迟列表是否完成

        /// <summary>
        /// 回调
        /// </summary>
        public System.Action<bool, List<string>, List<string>> minePanelAction;
        protected override void OnInit()
        {
            fightList = new List<string>();
            figthedList = new List<string>();
            timeDelayList = new List<string>();
            mineIndex = 0;
            // Subscribed at init and removed inside the callback on its first call, so the replay
            // runs once.
            UtilTools.CorrectionTime.AppendCalls(OnTimeCallBack);
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MATestingRedPointTipper, this);
        }
        protected override void SetListeners()
        {
            ObjectManager.mRole.masterApprenticeFightReccord.RegistCallback(OnMAFightRecordChange);
        }
        protected override void UnsetListeners()
        {
            ObjectManager.mRole.masterApprenticeFightReccord.UnRegistCallback(OnMAFightRecordChange);
        }
        protected override void OnEvaluate()
        {
            // Example: one name in fightList gives true; an empty list gives false.
            Update(fightList.Count > 0);
        }

        protected override void OnRefreshPanel()
        {
            if (minePanelAction != null)
            {
                minePanelAction.Invoke(ShowRed, fightList, figthedList);
            }
        }

        /// <summary>
        /// 设置 回调
        /// </summary>
        /// <param name="panelAction"></param>
        public void SetPanelAction(System.Action<bool, List<string>, List<string>> panelAction)
        {
            minePanelAction = panelAction;
        }

        /// <summary>
        /// The panel gets the count test directly rather than ShowRed, and no Update takes place.
        /// </summary>
        public void GetRedPointsState()
        {
            if (minePanelAction != null)
            {
                minePanelAction.Invoke(fightList.Count > 0, fightList, figthedList);
            }
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MATestingRedPointTipper);
            fightList.Clear();
            figthedList.Clear();
            // Pending timers are destroyed before the names are cleared, so none of them can add
            // names after release.
            for (int i = 0; i < timeDelayList.Count; i++)
            {
                TimerManager.Destroy(timeDelayList[i]);
            }
            timeDelayList.Clear();
            mineIndex = 0;
        }


        void OnTimeCallBack(params object[] args)
        {
            UtilTools.CorrectionTime.RemoveCalls(OnTimeCallBack);
            isInited = true;
            // This local fightList shadows the field and holds records, not names.
            List<MAFightRecordItem> fightList = ObjectManager.mRole.masterApprenticeFightReccord.GetValueList();
            if (fightList == null)
            {
                return;
            }
            for (int i = 0; i < fightList.Count; i++)
            {
                // Each record is replayed as UPDATE with an empty key, so it takes the same path
                // as a live update.
                OnMAFightRecordChange(RecordMode.UPDATE, string.Empty, fightList[i]);
            }
        }

        void OnMAFightRecordChange(RecordMode mode, string key, MAFightRecordItem item)
        {
            if (!isInited)
            {
                return;
            }
            switch (mode)
            {
                case RecordMode.ADD:
                case RecordMode.UPDATE:
                    // Seconds left until the test ends. Example: end 1000 with the clock at 940
                    // gives 60; a value of 0 or less means the test has already ended.
                    long delayTime = item.testEndTime - UtilTools.GetTotleSeconds();
                    if (delayTime > 0 && item.bGetAward == 0)
                    {
                        // A new name is made on every call, so each future record gets its own
                        // timer.
                        string timerName = "MATesting" + mineIndex;
                        timeDelayList.Add(timerName);
                        mineIndex++;
                        TimerManager.AddDelayTimer(timerName, delayTime, 
                            delegate(object[] args)
                        {
                            // The timer's argument is the apprenticeName passed after the
                            // delegate. The record is looked up again by that name, so the current
                            // bGetAward value decides the outcome.
                            string name = args[0].ToString();
                            MAFightRecordItem curItem = ObjectManager.mRole.masterApprenticeFightReccord.GetFightRecordItemByName(name);
                            if (curItem.bGetAward == 0)
                            {
                                if (!fightList.Contains(curItem.apprenticeName))
                                {
                                    fightList.Add(curItem.apprenticeName);
                                    if (figthedList.Contains(curItem.apprenticeName))
                                    {
                                        figthedList.Remove(curItem.apprenticeName);
                                    }
                                }
                                ForceRefresh();
                            }
                        }, 
                            item.apprenticeName);
                    }
                    else if (delayTime <= 0 && item.bGetAward == 0)
                    {
                        // The test has already ended without a claim, so the name is added right
                        // away.
                        if (!fightList.Contains(item.apprenticeName))
                        {
                            fightList.Add(item.apprenticeName);
                            if (figthedList.Contains(item.apprenticeName))
                            {
                                figthedList.Remove(item.apprenticeName);
                            }
                        }
                        ForceRefresh();
                    }
                    else
                    {
                        // Reached when bGetAward is not 0. A qualifying name is moved to
                        // figthedList, and emptying the list sets false.
                        if (fightList.Contains(item.apprenticeName))
                        {
                            fightList.Remove(item.apprenticeName);
                            figthedList.Add(item.apprenticeName);
                            if (fightList.Count == 0)
                            {
                                Update(false);
                            }
                        }
                    }
                    break;
                // A removed record moves its name across if it was qualifying. Here false is set
                // only when that removal empties the list.
                case RecordMode.REMOVE:
                    if (fightList.Contains(item.apprenticeName))
                    {
                        fightList.Remove(item.apprenticeName);
                        figthedList.Add(item.apprenticeName);
                        if (fightList.Count == 0)
                        {
                            Update(false);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
