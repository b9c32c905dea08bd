/*
 * Shows the role's quest records grouped by category, with a detail area for the selected record:
 * its title, its description filled with progress counts, and pooled reward icons. Opening waits
 * one frame, then selects the main category. Selecting a category, or the combined
 * apprentice/master/probation group, first destroys every row in taskPrefabs and collapses the
 * other headers. It then builds new rows under the shared "Tasks" container and moves that
 * container under the chosen header. taskPrefabs and awardList are the state shared by selection,
 * row clicks and closing; Goto acts on the last selected record and then hides the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using DG.Tweening;

/// <summary>
/// 任务列表面板
/// </summary>

//TaskType(任务类型) (主线、日常、支线、引导、营地、公会)
public class TaskPanel : PanelLogic
{
    /// <summary>
    /// Indexed by (int)TaskType.Type and sized 19; only the six category slots are filled, so the
    /// loops over it skip null entries.
    /// </summary>
    GameObject[] types;
    GameObject[] selected;
    GameObject[] selectedText;
    GameObject tasks;
    GameObject taskPrefab;
    /// <summary>
    /// Read by Goto; SelectTask sets it together with _currentTaskRecord.
    /// </summary>
    TaskRecordItem _currentSelectedTaskRecord;
    /// <summary>
    /// Keyed by taskNo, so Dictionary.Add throws if the same task number is added twice before
    /// CloseOtherTask clears it.
    /// </summary>
    Dictionary<int, GameObject> taskPrefabs = new Dictionary<int, GameObject>(); //Current Show Prefabs
    Transform awards;
    /// <summary>
    /// Read by SelectCurrentTask to re-select the last record.
    /// </summary>
    TaskRecordItem _currentTaskRecord;
    List<GameObject> awardList = new List<GameObject>();
    GameObject mainDesc;
    Button gotoBtn;
    GameObject noTask;
    GameObject MATask;
    GameObject MATaskSelected;
    GameObject MATaskTaskNode;
    Text selectedTaskTitle;
    Text selectedTaskDesc;
    Text selectedTaskSimpleDesc;
    /// <summary>
    /// Header height with no rows; an expanded header gets startY + peritemY * rows, e.g. 3 rows
    /// give 58 + 56 * 3 = 226.
    /// </summary>
    float startY = 58;
    float peritemY = 56;
    #region Init

    public TaskPanel() : base("TaskPanel")
    {
    }

    protected override void OnInit()
    {
        // The panel stays inactive until FistComeSelect turns it on one frame after opening.
        gameObject.SetActive(false);
        InitText();
        // InitText runs before BindObjs, so the detail Text fields are found before any button can
        // trigger SelectTask.
        BindObjs();
        //计算Panel大小
        startY = 58;
        peritemY = 56;
    }

    /// <summary>
    /// Returns the reward icons to the NormalItem pool and destroys the rows; the dictionary itself
    /// is emptied by the next CloseOtherTask call.
    /// </summary>
    protected override void OnClose(bool pushSelf)
    {
        //显示的奖励框回收
        if (awardList != null)
        {
            foreach (var item in awardList)
            {
                if (item != null)
                {
                    UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
                }
            }
            awardList.Clear();
        }
        foreach (KeyValuePair<int, GameObject> kv in taskPrefabs)
        {
            if (null != kv.Value)
            {
                kv.Value.SetActive(false);
                Destroy(kv.Value);
            }
        }
    }

    void InitTypeBtnState()
    {
    }

    /// <summary>
    /// Finds the header, highlight and text objects for each category and binds the buttons. Header
    /// visibility is decided once here, from the role's records at that moment.
    /// </summary>
    void BindObjs()
    {
        //根据当前类型显示任务按钮
        types = new GameObject[19];
        types[(int) TaskType.Type.QUEST_TYPE_MAIN] = Extensions.FindChild(gameObject, "Main", null);
        types[(int) TaskType.Type.QUEST_TYPE_DAILY] = Extensions.FindChild(gameObject, "Activity", null);
        types[(int) TaskType.Type.QUEST_TYPE_BRANCH] = Extensions.FindChild(gameObject, "Branch", null);
        types[(int) TaskType.Type.QUEST_TYPE_GUIDE] = Extensions.FindChild(gameObject, "Guide", null);
        types[(int) TaskType.Type.QUEST_TYPE_CAMP] = Extensions.FindChild(gameObject, "Camp", null);
        types[(int) TaskType.Type.QUEST_TYPE_GUILD] = Extensions.FindChild(gameObject, "Guild", null);
        for (int i = 0; i < types.Length; i++)
        {
            if (types[i] != null)
            {
                // The guide header is shown if at least one guide record's template has ShowLevel
                // 0 or a ShowLevel the role has reached; records with no template do not count.
                if (i == (int) TaskType.Type.QUEST_TYPE_GUIDE)
                {
                    bool bFontShow = false;
                    var guideList = ObjectManager.mRole.taskRecordData.GetTaskList((TaskType.Type) i);
                    Task taskTable = null;
                    for (int j = 0; j < guideList.Count; j++)
                    {
                        taskTable = TemplateManager.GetTemplateData<TaskData>().GetTemplate(guideList[j].taskNo);
                        if (taskTable != null)
                        {
                            if (taskTable.ShowLevel == 0 || ObjectManager.mRole.mLevel >= taskTable.ShowLevel)
                                bFontShow = true;
                        }
                    }
                    types[i].SetActive(bFontShow);
                }
                else if (i == (int) TaskType.Type.QUEST_TYPE_CAMP)
                {
                    // Camp records with taskStage 1 are dropped, the same filter SelectedTaskType
                    // applies, so the header is visible only when the list would have rows.
                    var campList = ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_CAMP);
                    List<TaskRecordItem> newCampList = new List<TaskRecordItem>();

                    for (int j = 0; j < campList.Count; j++)
                    {
                        if (campList[j].taskStage != 1)
                        {
                            newCampList.Add(campList[j]);
                        }
                    }
                    campList = newCampList;
                    types[i].SetActive(campList.Count != 0);
                }
                else
                {
                    // Every other category header is shown whenever its list is non-empty.
                    types[i].SetActive(ObjectManager.mRole.taskRecordData.GetTaskList((TaskType.Type) i).Count != 0);
                }
            }
        }

        //任务按钮选中层
        selected = new GameObject[19];
        selectedText = new GameObject[19];
        selected[(int) TaskType.Type.QUEST_TYPE_MAIN] = Extensions.FindChild(gameObject, "MainSelected", null);
        selected[(int) TaskType.Type.QUEST_TYPE_DAILY] = Extensions.FindChild(gameObject, "ActivitySelected", null);
        selected[(int) TaskType.Type.QUEST_TYPE_BRANCH] = Extensions.FindChild(gameObject, "BranchSelected", null);
        selected[(int) TaskType.Type.QUEST_TYPE_GUIDE] = Extensions.FindChild(gameObject, "GuideSelected", null);
        selected[(int) TaskType.Type.QUEST_TYPE_CAMP] = Extensions.FindChild(gameObject, "CampSelected", null);
        selected[(int) TaskType.Type.QUEST_TYPE_GUILD] = Extensions.FindChild(gameObject, "GuildSelected", null);
        selectedText[(int) TaskType.Type.QUEST_TYPE_MAIN] = Extensions.FindChild(gameObject, "MainTextSelected", null);
        selectedText[(int) TaskType.Type.QUEST_TYPE_DAILY] =
            Extensions.FindChild(gameObject, "ActivityTextSelected", null);
        selectedText[(int) TaskType.Type.QUEST_TYPE_BRANCH] =
            Extensions.FindChild(gameObject, "BranchTextSelected", null);
        selectedText[(int) TaskType.Type.QUEST_TYPE_GUIDE] = Extensions.FindChild(gameObject, "GuideTextSelected", null);
        selectedText[(int) TaskType.Type.QUEST_TYPE_CAMP] = Extensions.FindChild(gameObject, "CampTextSelected", null);
        selectedText[(int) TaskType.Type.QUEST_TYPE_GUILD] = Extensions.FindChild(gameObject, "GuildTextSelected", null);
        tasks = Extensions.FindChild(gameObject, "Tasks", null);
        //师门.审验.徒弟
        //师门任务右侧的按钮组
        MATask = Extensions.FindChild(gameObject, "MATask", null);
        MATaskSelected = Extensions.FindChild(gameObject, "MATaskSelected", null);
        MATaskTaskNode = Extensions.FindChild(gameObject, "Root/BGRoot/LBG/Scroll/SubPanel/MATask/TaskNode", null);
        // The combined header is shown when the apprentice, master and probation lists together
        // hold at least one record.
        int count = 0;
        count += ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_APPRENTICE).Count;
        count += ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_MASTER).Count;
        count += ObjectManager.mRole.taskRecordData.GetTaskList(TaskType.Type.QUEST_TYPE_PROBATION).Count;
        MATask.SetActive(count != 0);
        taskPrefab = Extensions.FindChild(gameObject, "TaskPrefab", null);
        awards = Extensions.FindChild<Transform>(gameObject, "Awards", null);
        //任务内容显示
        mainDesc = Extensions.FindChild(gameObject, "MainDesc", null);
        //前往按钮
        gotoBtn = Extensions.FindChild<Button>(gameObject, "GotoBtn", null);
        //无任务面板
        noTask = Extensions.FindChild(gameObject, "NoTask", null);
        // Each category button rebuilds the rows for its own type through SelectedTaskType.
        BindButton("MainBtn", () => { SelectedTaskType(TaskType.Type.QUEST_TYPE_MAIN); }, ButtonAniType.shake,false,false,118);
        BindButton("ActivityBtn", () => { SelectedTaskType(TaskType.Type.QUEST_TYPE_DAILY); },ButtonAniType.shake,false,false,118);
        BindButton("BranchBtn", () => { SelectedTaskType(TaskType.Type.QUEST_TYPE_BRANCH); },ButtonAniType.shake,false,false,118);
        BindButton("GuideBtn", () => { SelectedTaskType(TaskType.Type.QUEST_TYPE_GUIDE); },ButtonAniType.shake,false,false,118);
        BindButton("CampBtn", () => { SelectedTaskType(TaskType.Type.QUEST_TYPE_CAMP); },ButtonAniType.shake,false,false,118);
        BindButton("GuildBtn", () => { SelectedTaskType(TaskType.Type.QUEST_TYPE_GUILD); },ButtonAniType.shake,false,false,118);
        // The combined header shows one row per non-empty apprentice, master or probation list
        // instead of one per record.
        BindButton("MATaskBtn", SelectedMATask,ButtonAniType.shake,false,false,118);
        BindButton(gotoBtn, Goto,ButtonAniType.shake);
        BindButton("CloseBtn", CloseClick,ButtonAniType.shake,false,false,118);
    }

    private void InitText()
    {   
        BindText("PrefabTitle","TaskPanel_Title");
        BindText("TaskRewardText","TaskPanel_TaskReward");
        BindText("GotoText","TaskPanel_Goto");
        selectedTaskTitle = Extensions.FindChild<Text>(gameObject, "SelectedTaskTitle", null);
        selectedTaskDesc = Extensions.FindChild<Text>(gameObject, "SelectedTaskDesc", null);
        selectedTaskSimpleDesc = Extensions.FindChild<Text>(gameObject, "SelectedTaskSimpleDesc", null);
    }


    #endregion

    #region The button of the corresponding event

    protected override void OnOpen(params object[] showParams)
    {
        StartCoroutine(FistComeSelect());
    }

    /// <summary>
    /// yield return with a number waits one frame in a Unity coroutine; the panel is then activated
    /// and the main category selected.
    /// </summary>
    private IEnumerator FistComeSelect()
    {
        yield return 1;
        gameObject.SetActive(true);
        SelectedTaskType(TaskType.Type.QUEST_TYPE_MAIN);
    }

    /// <summary>
    /// Resets the headers and rows, then lists the records of one type under that type's header and
    /// selects the first row built. If the list is empty, or every record is skipped, the no-task
    /// view replaces the detail area.
    /// </summary>
    void SelectedTaskType(TaskType.Type type)
    {
        // Must run before rows are built, because it empties taskPrefabs; leftover keys would make
        // the Add below throw.
        CloseOtherTask(type);
        MATaskSelected.gameObject.SetActive(false);
        var taskList = ObjectManager.mRole.taskRecordData.GetTaskList(type);
        // Same camp filter as BindObjs: records with taskStage 1 get no row.
        if (type == TaskType.Type.QUEST_TYPE_CAMP)
        {
            var newList = new List<TaskRecordItem>();
            foreach (var data in taskList)
            {
                if (data.taskStage != 1)
                {
                    newList.Add(data);
                }
            }
            taskList = newList;
        }

        var selectedRec = types[(int) type].GetComponent<Transform>();
        // Height uses the count of the filtered list, e.g. 4 camp records give 58 + 56 * 4 = 282.
        selectedRec.gameObject.GetComponent<LayoutElement>().preferredHeight = startY + peritemY * taskList.Count;
        if (taskList.Count != 0)
        {
            noTask.SetActive(false);
            mainDesc.SetActive(true);
            tasks.SetActive(true);
            bool hasFirstShown = false;
            TaskRecordItem firstShown = default(TaskRecordItem);
            foreach (var data in taskList)
            {
                Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
                // Templates with Type 10 are never listed; Type 13 is hidden while its nonzero
                // ShowLevel is above the role's level, matching the guide header rule.
                if (task.Type==10 || (task.Type == 13 && task.ShowLevel != 0 && ObjectManager.mRole.mLevel < task.ShowLevel))
                {
                    continue;
                }
                GameObject go = CreatTaskPrefab(data);
                go.SetActive(true);
                if (null != go)
                {
                    taskPrefabs.Add(data.taskNo, go);
                    if (!hasFirstShown)
                    {
                        hasFirstShown = true;
                        firstShown = data;
                    }
                }
            }

            //选中同分类下的第一个条目
            Transform container = tasks.GetComponent<Transform>();
            // The one shared container is moved under the chosen header's TaskNode, so the rows
            // appear inside that header.
            container.AttachTo(Extensions.FindChild<Transform>(types[(int) type].gameObject, "TaskNode", null));
            // The first item that has a row is selected; with no row the no-task view is shown.
            if (hasFirstShown)
            {
                SelectTask(firstShown);
            }
            else
            {
                noTask.SetActive(true);
                mainDesc.SetActive(false);
            }
        }
        else
        {
            noTask.SetActive(true);
            mainDesc.SetActive(false);
            tasks.SetActive(false);
        }
    }

    /// <summary>
    /// Highlights only the slot equal to type and collapses every other header to startY. It then
    /// destroys all current rows and clears the dictionary. Slot 0 is never touched.
    /// </summary>
    private void CloseOtherTask(TaskType.Type type)
    {
        for (int i = 1; i < 19; i++)
        {
            if (selected[i] != null)
            {
                selected[i].SetActive((int) type == i);
            }

            if (selectedText[i] != null)
            {
                selectedText[i].SetActive((int) type == i);
            }
        }

        for (int i = 1; i < 19; i++)
        {
            if (types[i] != null && (int) type != i)
            {
                types[i].GetComponent<LayoutElement>().preferredHeight = startY;
            }
        }

        //任务
        foreach (KeyValuePair<int, GameObject> kv in taskPrefabs)
        {
            if (null != kv.Value)
            {
                kv.Value.SetActive(false);
                Destroy(kv.Value);
            }
        }

        taskPrefabs.Clear();
    }

    /// <summary>
    /// Passing QUEST_TYPE_TOTAL switches off and collapses every category slot whose index differs
    /// from it before the combined group is built.
    /// </summary>
    void SelectedMATask()
    {
        CloseOtherTask(TaskType.Type.QUEST_TYPE_TOTAL);
        MATaskSelected.gameObject.SetActive(true);
        CreatTaskPrefabByType(TaskType.Type.QUEST_TYPE_APPRENTICE);
        CreatTaskPrefabByType(TaskType.Type.QUEST_TYPE_MASTER);
        CreatTaskPrefabByType(TaskType.Type.QUEST_TYPE_PROBATION);
        tasks.gameObject.SetActive(true);
        Transform container = tasks.GetComponent<Transform>();
        container.AttachTo(MATaskTaskNode.transform);
        // Height counts the rows actually built, at most three, one per non-empty list.
        MATask.GetComponent<LayoutElement>().preferredHeight = startY + peritemY * taskPrefabs.Count;
        noTask.SetActive(taskPrefabs.Count == 0);
        mainDesc.SetActive(taskPrefabs.Count != 0);
        if (taskPrefabs.Count != 0)
        {
            // Walks the lists in the same order the rows were built, so the first row's record is
            // the one selected.
            foreach (var maType in new[] { TaskType.Type.QUEST_TYPE_APPRENTICE, TaskType.Type.QUEST_TYPE_MASTER, TaskType.Type.QUEST_TYPE_PROBATION })
            {
                var maList = ObjectManager.mRole.taskRecordData.GetTaskList(maType);
                if (maList.Count != 0)
                {
                    SelectTask(maList[0]);
                    break;
                }
            }
        }
    }

    #endregion

    #region private function

    private void Update()
    {
    }

    
    GameObject CreatTaskPrefab(TaskRecordItem taskdata)
    {
        if (null == taskPrefab)
        {
            return null;
        }

        GameObject prefab = Instantiate(taskPrefab);
        Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskdata.taskNo);
        if (task != null)
        {
            string taskTitle = TaskManager.GetString(task.Title);
            prefab.GetComponentInChildren<UIText>().text = taskTitle;
        }

        prefab.GetComponent<UnityEngine.UI.Button>().onClick
            .AddListener(delegate { SelectTask(taskdata); } /*激发任务点击--目前是选中任务--*/);
        prefab.transform.AttachTo(tasks.transform);
        return prefab;
    }

    /// <summary>
    /// Builds one row for a whole list, bound to its first record, and registers the row in
    /// taskPrefabs itself, unlike CreatTaskPrefab. It returns null with no row when the list is
    /// empty.
    /// </summary>
    GameObject CreatTaskPrefabByType(TaskType.Type type)
    {

        if (null == taskPrefab)
        {
            return null;
        }

        var reclist = ObjectManager.mRole.taskRecordData.GetTaskList(type);
        if (reclist.Count == 0)
        {
            return null;
        }

        TaskRecordItem taskdata = reclist[0];
        GameObject prefab = Instantiate(taskPrefab);
        Task task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskdata.taskNo);
        if (task != null)
        {
            // The title comes from a fixed text key per type, not from the template; if no
            // template is found, the prefab keeps its default label.
            string taskTitle = string.Empty;
            switch (type)
            {
                    case TaskType.Type.QUEST_TYPE_APPRENTICE:
                        taskTitle = TextManager.GetString("TaskPanel_APPRENTICE");
                        break;
                    case TaskType.Type.QUEST_TYPE_MASTER:
                        taskTitle = TextManager.GetString("TaskPanel_MASTER");
                        break;
                    case TaskType.Type.QUEST_TYPE_PROBATION:
                        taskTitle = TextManager.GetString("TaskPanel_PROBATION");
                        break;
            }

            prefab.GetComponentInChildren<UIText>().text = taskTitle;
        }

        prefab.GetComponent<UnityEngine.UI.Button>().onClick
            .AddListener(delegate { SelectTask(taskdata); } /*激发任务点击--目前是选中任务--*/);
        prefab.transform.AttachTo(tasks.transform);
        taskPrefabs.Add(taskdata.taskNo, prefab);
        prefab.SetActive(true);
        return prefab;
    }

    /// <summary>
    /// Public entry point that re-runs SelectTask on the stored record when its value storage is
    /// valid and non-empty.
    /// </summary>
    public void SelectCurrentTask()
    {
        // The row kept from before a scene change was freed with the old role's records (no values left).
        if (_currentTaskRecord.Values.IsValid() && _currentTaskRecord.Values.m_pValues.GetCount() > 0)
        {
            SelectTask(_currentTaskRecord);
        }
    }

    /// <summary>
    /// Marks the matching row's BgSelected and fills the detail texts with the current and total
    /// progress. It then replaces the reward icons with ones built from the task template's award.
    /// </summary>
    void SelectTask(TaskRecordItem data)
    {
        //选择任务
        foreach (var kv in taskPrefabs)
        {
            if (null != kv.Value)
            {
                //任务预制的的
                var bgSelected = Extensions.FindChild(kv.Value, "BgSelected", null);
                bgSelected.SetActive(kv.Key == data.taskNo);
            }
        }

        _currentTaskRecord = data;
        var task = TemplateManager.GetTemplateData<TaskData>().GetTemplate(data.taskNo);
        _currentSelectedTaskRecord = data;
        // Both progress strings are reduced to one integer by GetTaskCount.
        int total = GetTaskCount(_currentSelectedTaskRecord.totalProgress);
        int cur = GetTaskCount(_currentSelectedTaskRecord.curProgress);
        BindText(selectedTaskTitle,TaskManager.GetString(task.Title));
        // The description format gets {0} as current progress and {1} as total.
        BindText(selectedTaskDesc,string.Format(task.GetDesc(), cur, total));
        string simpleDesc = SetTatgetString(task.GetSimpleDesc());
        // The short description is formatted only when it has a {0} slot; SetTatgetString adds one
        // when the source text contains {2}.
        if (simpleDesc.Contains("{0}"))
        {
            BindText(selectedTaskSimpleDesc,string.Format(simpleDesc, cur, total));
        }
        else
        {
            BindText(selectedTaskSimpleDesc,simpleDesc);
        }
        
        
        //显示的奖励框回收
        foreach (var item in awardList)
        {
            if (item != null)
            {
                UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, item);
            }
        }

        awardList.Clear();
        // A null AwardID leaves the reward area empty, since the old icons were already recycled.
        if (task.AwardID != null)
        {
            Award award = TemplateManager.GetTemplateData<AwardData>().GetTemplate(task.AwardID);
            if (award != null)
            {
                List<PackDataViewBaseItem> showitemlist = AwardManager.ConvertToList(award,true);
                foreach (var backBaseItem in showitemlist)
                {
                    var item = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
                    NormalItem.NormalItemParam param = new NormalItem.NormalItemParam()
                    {
                        itemInfo = backBaseItem.itemInfo,
                        num = backBaseItem.StackNumber,
                        showTip = true,
                    };

                    item.Open(param);
                    item.transform.AttachTo(awards);
                    awardList.Add(item.gameObject);
                }
            }

        }
    }

    //1050001;1000319,500 TotallTimes:50 CompletedTimes:32  useGlobalCoolDown:1  completedCoolDown:0
    int GetTaskCount(string s)
    {
        // Takes the second comma-separated field when there are at least two, else the whole
        // string. For example, "1050001;1000319,500" splits into ["1050001;1000319", "500"] and
        // gives 500, while "32" gives 32.
        string[] strs = s.Split(',');
        int result = 0;
        if (strs.Length >= 2)
        {
            result = UtilTools.IntParse(strs[1]);
        }
        else
        {
            result = UtilTools.IntParse(strs[0]);
        }

        return result;
    }

    /// <summary>
    /// 前往
    /// </summary>
    void Goto()
    {
        // Runs the selected task by number, then hides the panel.
        ObjectManager.mRole.DoTask(_currentSelectedTaskRecord.taskNo,false);
        CloseClick();
    }

    void CloseClick()
    {
        UIManager.HidePanel(this);
    }

    //提取目标描述
    public string SetTatgetString(string text)
    {
        // Returns the text between the first "<size=18>" and the next "</size>", or an empty
        // string if either tag is missing. If the whole text contains {2}, a progress slot is
        // appended: "a<size=18>Kill</size>{2}" gives "Kill（{0}/{1}）", which SelectTask formats as
        // e.g. "Kill（3/10）".
        string targetDesc = string.Empty;

        int beginPoint = text.IndexOf("<size=18>", 0);
        if (beginPoint != -1)
        {
            beginPoint = beginPoint + "<size=18>".Length;
            int endPoint = text.IndexOf("</size>", beginPoint);
            if (endPoint != -1)
            {
                targetDesc = text.Substring(beginPoint, endPoint - beginPoint);
                if (text.Contains("{2}"))
                {
                    targetDesc = targetDesc + "（{0}/{1}）";
                }
            }
        }

        return targetDesc;
    }

    #endregion
}
