/*
 * Hosts the master-apprentice tab. On init it reads the role's relation flag, adds or reuses a
 * SubApprenticePanel or SubMasterPanel on the matching list object, and fills a header with either
 * the role's own portrait and level or the master's. The apply, team, life, pop menu and two task
 * panels are created lazily by OpenSubPanel. Each is added as a component to a child of the owning
 * FriendPanel, cached in an array indexed by SubPanelType and reused. OnClose closes every cached
 * sub panel and both list panels. friendPanel must be assigned before OpenSubPanel, the help
 * button or the shop button runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubMAPanel : SubPanelLogic
    {
        /// <summary>
        /// The values double as indexes into subUIs, so the array size follows from the last
        /// member.
        /// </summary>
        public enum SubPanelType
        {
            SubMAApplyPanel,
            SubMATeamPanel,
            SubMALifePanel,
            SubMAPopPanel,
            SubMATask,
            SubAMTask
        }

        private Button btnMyShimen;
        private Button btnIcon;
        private UGUISprite masterHeadIcon;
        private GameObject emptyGo;
        private UGUISprite imageTitle;
        private Text textLevel;

        public SubApprenticePanel subApprenticePanel;
        public SubMasterPanel subMasterPanel;

        /// <summary>
        /// One slot per SubPanelType; a null slot means that panel has not been created yet.
        /// </summary>
        private SubPanelLogic[] subUIs;

        private MasterApprenticeCondition mFlag;
        /// <summary>
        /// Owning panel. Its hierarchy supplies the objects that sub panels attach to, it shows the
        /// help tip, and it hides itself when the shop opens.
        /// </summary>
        public FriendPanel friendPanel;

        protected override void OnInit()
        {
            base.OnInit();

            btnMyShimen = this.gameObject.FindChild<Button>("Top/MyShiMenBtn");
            btnIcon = this.gameObject.FindChild<Button>("buttom/Bg/Icon");
            masterHeadIcon = this.gameObject.FindChild<UGUISprite>("Top/Buttons/Master/Head/icon");
            textLevel = this.gameObject.FindChild<Text>("Top/Buttons/Master/Head/LevelBg/Level");
            emptyGo = this.gameObject.FindChild("Top/Buttons/Master/Empty");
            imageTitle = this.gameObject.FindChild<UGUISprite>("Top/Buttons/Master/TitleIcon");

            // Shows the tip for the CapitalChivalry item and does nothing if no item info is
            // found.
            BindButton(btnIcon, () =>
            {
                ItemInfo item = UtilsProp.GetItemInfo("CapitalChivalry");
                if (item != null)
                {
                    Instance.Get<ShowTip>().ShowItemTip(item, ShowTip.OpenType.Others, 0, false);
                }
            }, ButtonAniType.shake);

            BindButton(btnMyShimen, OnClickTeamBtn, ButtonAniType.shake);
            BindButton(this.gameObject.FindChild<Button>("Top/BtnMAHelp"), OnClickHelpBtn, ButtonAniType.shake);
            BindButton("GoXiaYiShopBtn", OnClickShopBtn);
            // SubAMTask is the last enum value, so this gives six slots, one for each value.
            subUIs = new SubPanelLogic[(int) SubPanelType.SubAMTask + 1];

            InitMasterAndApprenticePart();
        }

        protected override void OnOpen(params object[] args)
        {
            base.OnOpen(args);
            if (!isOpened)
            {
                RegistCallBack();
            }
        }

        protected override void OnClose()
        {
            base.OnClose();

            if (subUIs != null)
            {
                for (int i = 0; i < subUIs.Length; i++)
                {
                    if (subUIs[i] != null)
                    {
                        subUIs[i].Close();
                    }
                }
            }

            ClearMasterAndApprenticePart();

            UnRegistCallBack();
        }

        private void InitMasterAndApprenticePart()
        {
            // Without a role, mFlag keeps its current value, which on a first init is the enum's
            // default.
            if (ObjectManager.mRole != null)
            {
                mFlag = ObjectManager.mRole.GetMasterPupilRela();
            }

            // The team button is shown for every relation except NONE and MAY_PUPIL.
            btnMyShimen.gameObject.SetActive(mFlag != MasterApprenticeCondition.NONE && mFlag != MasterApprenticeCondition.MAY_PUPIL);
            CheckMAPartScript();
        }

        private void ClearMasterAndApprenticePart()
        {
            if (subMasterPanel != null)
            {
                subMasterPanel.Close();
            }

            if (subApprenticePanel != null)
            {
                subApprenticePanel.Close();
            }
        }

        private void CheckMAPartScript()
        {
            var apprenticePart = this.gameObject.FindChild("List/ApprenticePart");
            var masterPart = this.gameObject.FindChild("List/MasterPart");
            // MAY_TEACHER, TEACHER and NO_TEACHER show the apprentice part and put the role's own
            // portrait in the header. Any other flag shows the master part with the master's
            // portrait.
            if (mFlag == MasterApprenticeCondition.MAY_TEACHER ||
                mFlag == MasterApprenticeCondition.TEACHER ||
                mFlag == MasterApprenticeCondition.NO_TEACHER)
            {
                apprenticePart.SetActive(true);
                masterPart.SetActive(false);
                // The null check keeps a second component from being added if this runs again.
                // SubMasterPanel is also given its back reference before Init.
                if (subApprenticePanel == null)
                {
                    subApprenticePanel = apprenticePart.AddComponent<SubApprenticePanel>();
                    subApprenticePanel.Init();
                }
                RefreshApprenticeItem();
                subApprenticePanel.Open();

            }
            else
            {
                apprenticePart.SetActive(false);
                masterPart.SetActive(true);
                if (subMasterPanel == null)
                {
                    subMasterPanel = masterPart.AddComponent<SubMasterPanel>();
                    subMasterPanel.subMaPanel = this;
                    subMasterPanel.Init();
                }
                subMasterPanel.Open();
                string masterName = string.Empty;
                ObjectManager.mRole.mDataObject.QueryPropString("MasterName", ref masterName);
                RefreshMasterItem(masterName);
            }
        }

        private void RefreshMasterItem(string masterName)
        {
            // The title sprite is set before branching, so it changes even when there is no
            // master.
            imageTitle.spriteName = "shitu_wz01";
            if (string.IsNullOrEmpty(masterName))
            {
                // With no master name, the whole head block (the icon's parent) is hidden and the
                // empty placeholder is shown.
                masterHeadIcon.transform.parent.gameObject.SetActive(false);
                emptyGo.SetActive(true);
            }
            else
            {
                masterHeadIcon.transform.parent.gameObject.SetActive(true);
                emptyGo.SetActive(false);
                // The master's record is looked up by name. If job and sex give a blank sprite
                // name, the previous icon stays.
                MAMemberInfoItem item = ObjectManager.mRole.masterApprenticeReccord.GetMAItem(masterName);
                var spriteName = UtilTools.GetSpriteName(item.job, item.sex);
                if (!string.IsNullOrEmpty(spriteName))
                {
                    masterHeadIcon.spriteName = spriteName;
                }          
                UIHelp.ShowOtherLevel(textLevel, item.lv, false);
            }
        }

        private void RefreshApprenticeItem()
        {
            // Shows the role's own portrait and level and hides the empty placeholder whatever
            // state it was in.
            imageTitle.spriteName = "shitu_wz02";
            var spriteName = UtilTools.GetSpriteName(ObjectManager.mRole.job, ObjectManager.mRole.sex);
            if (!string.IsNullOrEmpty(spriteName))
            {
                masterHeadIcon.spriteName = spriteName;
            }
            UIHelp.ShowLevel(textLevel, false);
            emptyGo.SetActive(false);
        }

        #region Clicked

        private void OnClickTeamBtn()
        {
            OpenSubPanel(SubPanelType.SubMATeamPanel);
        }

        private void OnClickHelpBtn()
        {
            // Both limits are config levels scaled by UIShowLevelTimes. For example, a
            // PupilMaxLevel of 3 with a factor of 10 gives levelMax 30, so the tip receives 29,
            // the scaled teacher level, and 30.
            int levelLimit = GameConfigManager.GetIntVal("TeacherMinLevel") * UIHelp.UIShowLevelTimes;    //师傅等级
            int levelMax = GameConfigManager.GetIntVal("PupilMaxLevel") * UIHelp.UIShowLevelTimes;        //徒弟最大等级
            friendPanel.ShowTips("Friendpanel_MATips", levelMax - 1, levelLimit, levelMax);
        }

        private void OnClickShopBtn()
        {
            // Opens the shop on the chivalry tab, then hides the friend panel.
            UIManager.CreatePanel<ShopPanel>(true, ShopTab.ChivalryShop);
            friendPanel.HideSelf();
        }
        #endregion

        private void RegistCallBack()
        {
        }

        private void UnRegistCallBack()
        {
        }

        /// <summary>
        /// 打开子面板
        /// </summary>
        public void OpenSubPanel(SubPanelType type, params object[] args)
        {
            // The first request for a type adds its component to the matching child of the friend
            // panel and initialises it. Later requests reuse the cached instance and only reopen
            // it with the new arguments.
            if (subUIs[(int) type] == null)
            {
                switch (type)
                {
                    case SubPanelType.SubMAApplyPanel:          //徒弟申请面板
                        GameObject subApplyPanelGo = friendPanel.gameObject.FindChild("Root/BottomApprentice");
                        SubMAApplyPanel applyPanel = subApplyPanelGo.AddComponent<SubMAApplyPanel>();
                        applyPanel.Init();
                        subUIs[(int) type] = applyPanel;
                        break;
                    case SubPanelType.SubMATeamPanel:           //师门成员面板
                        GameObject subTeamPanelGo = friendPanel.gameObject.FindChild("Root/MyShiMen");
                        SubMATeamPanel teamPanel = subTeamPanelGo.AddComponent<SubMATeamPanel>();
                        teamPanel.Init();
                        subUIs[(int) type] = teamPanel;
                        break;
                    case SubPanelType.SubMALifePanel:          //师徒生活面板
                        GameObject subLifePanelGo = friendPanel.gameObject.FindChild("Root/MyMALife");
                        SubMALifePanel lifePanel = subLifePanelGo.AddComponent<SubMALifePanel>();
                        lifePanel.Init();
                        subUIs[(int)type] = lifePanel;
                        break;
                    case SubPanelType.SubMAPopPanel:            //师徒弹窗面板
                        GameObject subPopPanelGo = friendPanel.gameObject.FindChild("Root/ShiTuPopMenu");
                        SubMAPopMenu popMenu = subPopPanelGo.AddComponent<SubMAPopMenu>();
                        popMenu.Init();
                        subUIs[(int) type] = popMenu;
                        break;
                    case SubPanelType.SubMATask:          //师门任务面板
                        GameObject subTaskPanelGo = friendPanel.gameObject.FindChild("Root/MATask");
                        SubMATaskPanel taskPanel = subTaskPanelGo.AddComponent<SubMATaskPanel>();
                        taskPanel.Init();
                        subUIs[(int)type] = taskPanel;
                        break;
                    case SubPanelType.SubAMTask:          //徒弟的任务面板
                        GameObject subAMTaskPanelGo = friendPanel.gameObject.FindChild("Root/AMTask");
                        SubAMTaskPanel atPanel = subAMTaskPanelGo.AddComponent<SubAMTaskPanel>();
                        atPanel.Init();
                        subUIs[(int)type] = atPanel;
                        break;
                    default:
                        break;
                }
            }

            // args go straight to the sub panel's OnOpen, so callers must pass what that panel
            // checks. For example, the life panel takes one member and the task panel a uid and a
            // count.
            subUIs[(int) type].Open(args);
        }

        /// <summary>
        /// Returns null when the panel has not been created or is not of type T.
        /// </summary>
        public T GetSubUI<T>(SubPanelType type) where T : SubPanelLogic
        {
            if (subUIs[(int)type] != null)
            {
                return subUIs[(int)type] as T;
            }
            return null;
        }
    }
