/*
 * Works out and shows one refine cost line: an optional pooled item icon plus a count label.
 * OnRefresh first fills two partial costs from templates, one keyed by strength level and one by
 * refine count, then ShowConsumeNums combines them and colours the label against what the player
 * holds. The last combined total is left in costCount for callers. OnDestroy returns the icon to
 * the pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipRefineConsume
{
    private NormalItem normalItem;

    /// <summary>
    /// Cost parts kept between calls; if a lookup finds no template, the field keeps whatever an
    /// earlier call stored.
    /// </summary>
    private int needCountByStengthLv;
    private int needCountByTimes;

    private string pNeedItemID;

    private Text lblItemCount;

    /// <summary>
    /// Set by ShowConsumeNums, so it only reflects the most recent refresh.
    /// </summary>
    public int costCount;

    /// <summary>
    /// Only an item cost gets an icon, placed under the parent's "ItemPoint" child; the count label
    /// under "Text" is found either way.
    /// </summary>
    public EquipRefineConsume(string id,Transform parenTransform,bool isItem)
    {
        if (isItem)
        {
            NormalItem.NormalItemParam pNormalItemParam=new NormalItem.NormalItemParam();
            pNormalItemParam.itemInfo = UtilsProp.GetItemInfo(id);
            pNormalItemParam.showTip = true;

            normalItem = UIManager.LoadCommonUIs<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem);
            normalItem.Open(pNormalItemParam);
            normalItem.transform.AttachTo(parenTransform.FindChild<Transform>("ItemPoint"));
        }

        lblItemCount = parenTransform.FindChild<Text>("Text");
    }

    /// <summary>
    /// The consume type picks the table and the column, for example Item or Coin from
    /// RefineConsumeBetterData. Any other type leaves needCountByStengthLv as it was.
    /// </summary>
    public void GetConsumeByStength(int strengthLv,CharacterMainPanel.RefineConsumeType type)
    {
        switch (type)
        {
            case CharacterMainPanel.RefineConsumeType.GaoJiStone:
                RefineConsumeTpl pFastTpl1 = TemplateManager.GetTemplateData<RefineConsumeBetterData>().GetTemplate(strengthLv);
                if (pFastTpl1 != null)
                {
                    needCountByStengthLv = pFastTpl1.Item;
                }
                break;
            case CharacterMainPanel.RefineConsumeType.GaoJiCopper:
                RefineConsumeTpl pFastTpl2 = TemplateManager.GetTemplateData<RefineConsumeBetterData>().GetTemplate(strengthLv);
                if (pFastTpl2 != null)
                {
                    needCountByStengthLv = pFastTpl2.Coin;
                }
                break;
            case CharacterMainPanel.RefineConsumeType.ZhiZunYuanBao:
                // This branch reads a different table and, like the other two, guards against a
                // missing template.
                var pSpecialTpl = TemplateManager.GetTemplateData<RefineConsumeSpecialData>().GetTemplate(strengthLv);
                if (pSpecialTpl != null)
                {
                    int money = pSpecialTpl.Money;

                    needCountByStengthLv = money;
                }
                break;
            default:
                break;
        }  
    }

    public void GetConsumeByTimes(int time, CharacterMainPanel.ChooseRefineType typeChoose, CharacterMainPanel.RefineConsumeType typeConsume)
    {
        // The template comes from the role, keyed by the chosen refine type and the refine count;
        // a null result leaves needCountByTimes as it was.
        RefineConsumeTpl pTpl=ObjectManager.mRole.GetConusmeByTime(typeChoose,time);
        if (pTpl != null)
        {
            switch (typeConsume)
            {
                case CharacterMainPanel.RefineConsumeType.GaoJiStone:
                    needCountByTimes = pTpl.Item;
                    break;
                case CharacterMainPanel.RefineConsumeType.GaoJiCopper:
                    needCountByTimes = pTpl.Coin;
                    break;
                case CharacterMainPanel.RefineConsumeType.ZhiZunYuanBao:
                    needCountByTimes = pTpl.Money;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// The order matters: both cost parts must be set before ShowConsumeNums reads them.
    /// </summary>
    public void OnRefresh(int time, int strengthLv, CharacterMainPanel.ChooseRefineType typeChoose, CharacterMainPanel.RefineConsumeType type, int pBagCount, int lockNums,bool bNeedHad)
    {
        GetConsumeByStength(strengthLv,type);
        GetConsumeByTimes(time, typeChoose, type);

        ShowConsumeNums(pBagCount, bNeedHad, lockNums);
    }

    public void ShowConsumeNums(long hadCount,bool bNeedHad, int lockNums)
    {
        // The per-lock cost scales with lockNums and the strength cost is added once, e.g. 2 locks
        // × 10 + 50 = 70.
        int pNeedCount = lockNums*needCountByTimes+needCountByStengthLv;
		float maxTimes = TemplateManager.GetTemplateData<VipRightData>().GetFloatVipMaxTimes("vip_baptise_discount", ObjectManager.mRole.VipLevel);
		// A VIP factor of zero means no scaling; otherwise the held amount is scaled and
		// truncated, e.g. 100 × 0.8 = 80.
		if(maxTimes != 0)
			hadCount = (long)((hadCount) * maxTimes);

        // With bNeedHad the label shows held against needed; without it, only the need is shown,
        // red when it exceeds the scaled held amount and grey otherwise.
        if (bNeedHad)
        {
            lblItemCount.text=UtilTools.BuildConsumeString(hadCount , pNeedCount);        
        }

        if (pNeedCount > hadCount)
        {
            if (!bNeedHad)
            {
                lblItemCount.text = LabelTool.RedString(UtilsProp.GetBigNum(pNeedCount));
            }
        }
        else
        {
            if (!bNeedHad)
            {
                lblItemCount.text = LabelTool.WhiteGrey(UtilsProp.GetBigNum(pNeedCount));
            }
        }

        costCount = pNeedCount;
    }

    public void OnDestroy()
    {
        // Nulling the reference keeps a second call from recycling the same object twice.
        if (normalItem != null)
        {
            UIManager.RecycleCommonUI<NormalItem>(PoolManagerUtils.PoolKey.Prefab_NormalItem, normalItem.gameObject);
            normalItem = null;
        }
    }
}
