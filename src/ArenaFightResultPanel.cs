/*
 * Lists the player's arena fight records in a looping vertical scroll whose items come from a
 * prefab pool. OnOpen hooks InitResultDataScroll onto the role's fight-result callback and then
 * requests the data, so the list is built when the reply arrives. OnClose removes the hook, clears
 * the scroll and destroys the pool. Each record becomes one line of text with the time, win or
 * loss, opponent and ranking change.
 */
using UnityEngine;
using UnityEngine.UI;


public class ArenaFightResultPanel : PanelLogic
{
    private LoopVerticalScrollRect scrollRect;
    private CRoleObject.FightResultData[] fightResultDatas;

    private Button closeBtn;
    private Button maskBtn;
    public ArenaFightResultPanel(string prefabId)
        : base("ArenaFightResultPanel")
    {

    }



    protected override void OnInit()
    {
        // The lookup only runs when the field is null; OnClose sets it back to null, so the next
        // init searches again.
        if (scrollRect == null)
        {
            scrollRect = FindChild<LoopVerticalScrollRect>("AllPanel/FightResults/ScrollView");

        }

        // A scroll that already holds items means init has run for it, so pool creation and button
        // binding are skipped.
        if (scrollRect.totalCount != 0)
        {
            return;
        }

        PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_ArenaFightResultData, FindChild("AllPanel/FightResults/ResultDataPrefab"), false);

        closeBtn = FindChild<Button>("AllPanel/Root/CloseButton");
        maskBtn = FindChild<Button>("AllPanel");

        BindButton(closeBtn, () =>
        {
            HideSelf(false);
        }, ButtonAniType.shake,true,0,118);

        BindButton(maskBtn, () =>
        {
            HideSelf(false);
        }, ButtonAniType.shake, true, 0, 118);
    }

    protected override void OnOpen(object[] showParams)
    {

        // The handler is registered before the request, so it is in place whenever the reply
        // comes.
        ObjectManager.mRole.getFightResultDataCallback.AppendCalls(InitResultDataScroll);

        MessageHandler.GetFightResultData();

    }

    protected override void OnClose(bool pushSelf)
    {
        LoopScrollManager.Clear(scrollRect);

        fightResultDatas = null;
        scrollRect = null;
        closeBtn = null;
        ObjectManager.mRole.getFightResultDataCallback.RemoveCalls(InitResultDataScroll);
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_ArenaFightResultData);
        
    }

    private void InitResultDataScroll(params object[] args)
    {
        // A missing or empty reply leaves the list as it was.
        if (args == null || args.Length == 0)
        {
            return;
        }

        // Each argument is cast to a FightResultData and copied into a typed array, which the item
        // callback indexes by scroll position.
        fightResultDatas = new CRoleObject.FightResultData[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            fightResultDatas[i] = (CRoleObject.FightResultData)args[i];
        }

      
        // The item count equals the record count. The last lambda draws new items from the pool,
        // and the despawn callback returns them.
        LoopScrollManager.Start(scrollRect, fightResultDatas.Length, FreshResultDataCallBack, DespawnResultDataCallBack,
            () =>
            {
                return PoolManagerUtils.PopPrefab(PoolManagerUtils.PoolKey.Prefab_ArenaFightResultData);
            });
       
    }

    private void FreshResultDataCallBack(GameObject dataItem, int index, bool bRefresh)
    {
        // Skips positions past the data and null records.
        if (index >= fightResultDatas.Length || fightResultDatas[index] == null)
        {
            return;
        }

        CRoleObject.FightResultData data = fightResultDatas[index];



        if (data != null)
        {
            Text tipsText = dataItem.FindChild<Text>("RankNameLab");

            string fightTime = UtilTools.ConvertSecsToSecend(data.fightTime);
            // Drops the last three characters of the formatted time.
            fightTime = fightTime.Substring(0, fightTime.Length - 3);

            // Computed as new minus old. For example, old 5 and new 8 give 3, a larger rank
            // number, which selects the Down text. Old 8 and new 5 give -3 and the Up text.
            // Mathf.Abs passes 3 to the format in both cases.
            int rankingIndex = data.newRanking - data.oldRanking;
            string rankingStr = string.Empty;
            if (rankingIndex > 0)
            {
                rankingStr = TextManager.GetUIString("ArenaFightResultPanel_Down"); //排名下降{0}名
            }
            else if (rankingIndex < 0)
            {
                rankingStr = TextManager.GetUIString("ArenaFightResultPanel_Up");  //排名上升{0}名
            }
            else
            {
                rankingStr = TextManager.GetUIString("ArenaFightResultPanel_Hold"); //排名未变
            }
            tipsText.text = string.Format(TextManager.GetUIString("ArenaFightResultPanel_Result"), fightTime, data.fightValue ? TextManager.GetUIString("ArenaFightResultPanel_Win") : TextManager.GetUIString("ArenaFightResultPanel_Lose"), data.enemyName, rankingStr, Mathf.Abs(rankingIndex), data.newRanking);
        }
    }

    private void DespawnResultDataCallBack(Transform dataItem, int index)
    {
        // Returns the item to the pool so a later scroll position can reuse it.
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_ArenaFightResultData, dataItem.gameObject);
    }
}
