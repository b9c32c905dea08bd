/*
 * Shows the boss-invade damage leaderboard along with the player's own rank, damage and name, all
 * read from a VarList passed in when the panel opens. OnOpen hands the list and a start offset to
 * ShowAwardInfo, which reads the fields in a fixed order and fills infoList. ShowBossInvadeRank
 * then clones the hidden row template once per entry. Rows are kept in bossInvadePrefabList so
 * RecycleBossInvadePrefab can destroy them before a rebuild and on close, when infoList is also
 * emptied.
 */
using System.Collections.Generic;
using Galletro.Client.Core.Util;
using UnityEngine.UI;
using UnityEngine;
using FrameworkDefine;
using Galletro.Client.Core;
using Galletro.CommonValueDefine;
using Galletro.Template;

public class BossInvadeAwardPanel : PanelLogic
{
    GameObject prefab;
    Transform prefabContainer;
    Button closeBtn;
    Text myHit;
    Text myRank;
    Text myName;
    /// <summary>
    /// Leaderboard entries in the order the server sent them; each entry's position in the list
    /// becomes its displayed rank.
    /// </summary>
    List<BossInvadeInfo> infoList;
    List<GameObject> bossInvadePrefabList;
    public BossInvadeAwardPanel(string name) : base("BossInvadeAwardPanel")
    {
    }

    protected override void OnInit()
    {
        bossInvadePrefabList = new List<GameObject>();
        infoList = new List<BossInvadeInfo>();
        base.OnInit();
        prefab = base.gameObject.FindChild("prefab");
        prefabContainer = base.gameObject.FindChild<Transform>("prefabContainer");
        closeBtn = base.gameObject.FindChild<Button>("ButtonPrefab");
        myHit = base.gameObject.FindChild<Text>("MyHit");
        myName = base.gameObject.FindChild<Text>("myName");
        myRank = base.gameObject.FindChild<Text>("myRank");

        BindButton(closeBtn, HideSelf, UIBase.ButtonAniType.shake);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        // showParams must hold the VarList at index 0 and, at index 1, the int offset of its first
        // field. The cast on the offset throws if that value is missing or is not a boxed int.
        VarList list = showParams[0] as VarList;
        int offset = (int)showParams[1];
        ShowAwardInfo(list, offset);
    }




    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
        RecycleBossInvadePrefab();
        infoList.Clear();
    }

    void ShowAwardInfo(VarList args, int index)
    {
        // The first field is skipped without being read. With offset 3, rank is read at 4, damage
        // at 5 and the entry count at 6, then name/damage pairs start at 7.
        index++;//获得奖励的次数
        int rank = args.GetInt32(index++);//名次
        // A rank of -1 means the player has no rank. Any other value also turns on the boss award
        // button on the main panel, if that panel exists.
        if (rank != -1)
        {
            if (UIManager.HasPanel<PlayerMainPanel>())
            {
                UIManager.GetPanelScript<PlayerMainPanel>().ShowBossAwardBtn(true);
            }
        }
        int hit = args.GetInt32(index++);//伤害
        int count = args.GetInt32(index++);
        for (int i = 0; i < count; i++)
        {
            BossInvadeInfo info = new BossInvadeInfo();
            info.name = args.GetWideStr(index++);//名字
            info.dps = args.GetInt32(index++);//输出

            infoList.Add(info);
        }
        //显示伤害排行榜
        ShowBossInvadeRank();

        if (rank == -1)
            myRank.text = TextManager.GetUIString("BossInavdeNoRank");
        else
            myRank.text = rank.ToString();
        myHit.text = hit.ToString();
        myName.text = ObjectManager.mRole.Name;
    }

    void ShowBossInvadeRank()
    {
        // Clears the rows from any earlier fill so the board is not duplicated.
        RecycleBossInvadePrefab();
        for (int i = 0; i < infoList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(prefab);
            go.SetActive(true);
            go.transform.AttachTo(prefabContainer);
            Text name = go.FindChild<Text>("name");
            name.text = infoList[i].name;
            Text hitNum = go.FindChild<Text>("hit");
            hitNum.text = infoList[i].dps.ToString();
            Text rank = go.FindChild<Text>("rank");
            // The displayed rank is the 1-based list position, so the first entry shows 1 and the
            // third shows 3.
            rank.text = (i + 1).ToString();
            bossInvadePrefabList.Add(go);
        }
    }

    void RecycleBossInvadePrefab()
    {
        for (int i = 0; i < bossInvadePrefabList.Count; i++)
        {
            GameObject.Destroy(bossInvadePrefabList[i]);
        }
        bossInvadePrefabList.Clear();
    }
}
