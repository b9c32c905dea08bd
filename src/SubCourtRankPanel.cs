/*
 * Binds the five rank-panel buttons and owns a prefab pool for rank rows, taken from the template
 * under the scroll viewport. OnInit creates the pool only when none exists under its key, and
 * OnClose destroys it.
 */
using Client;
using Galletro.CampBattle;
using UnityEngine;
using UnityEngine.UI;
public class SubCourtRankPanel : SubPanelLogic
{
    override protected void OnInit()
    {
        base.OnInit();

        BindButton("BtnGuildRank", OnClickGuildRankBtn);
        BindButton("BtnPersonRank", OnClickPersonRankBtn);
        BindButton("BtnGetReward", OnClickGetRewardBtn);
        BindButton("BtnRankUp", OnClickRankUpBtn);
        BindButton("BtnRankDown", OnClickRankDownBtn);

        // The HasPool check stops a second OnInit from creating a duplicate pool; after OnClose
        // destroys it, the next OnInit builds it again.
        if (!PoolManagerUtils.HasPool(PoolManagerUtils.PoolKey.Prefab_GCFRankItem))
        {
            GameObject rankItemPerfab = gameObject.FindChild("Root/Down/Scroll View/Viewport/RankItem");

            PoolManagerUtils.CreatePrefabPool(PoolManagerUtils.PoolKey.Prefab_GCFRankItem, rankItemPerfab, false);
        }
        
    }
    override protected void OnOpen(params object[] args)
    {
        base.OnOpen(args);
    }
    override protected void OnClose()
    {
        base.OnClose();

        // Pooled rank rows are dropped together with the pool when the panel closes.
        PoolManagerUtils.DestoryPools(PoolManagerUtils.PoolKey.Prefab_GCFRankItem);
    }
    private void OnClickGuildRankBtn()
    {

    }
    private void OnClickPersonRankBtn()
    {

    }
    private void OnClickGetRewardBtn()
    {

    }
    private void OnClickRankUpBtn()
    {

    }
    private void OnClickRankDownBtn()
    {

    }
}
