/*
 * Edits permission bits for each of a nation's officials. OnInit maps office types 1 to 4 to their
 * slots in the layout, and OnOpen requests the current permissions. ShowOfficials displays them
 * and stores the dictionary, which the buttons then change in place. Apply sends that dictionary
 * back and closes the panel. Closing clears the parent CampPanel's reference to this panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static MessageDefine;

public class CampAuthorityPanel : SubPanelLogic
{
    private Dictionary<ENationOfficialType, GameObject> officialDic;
    private Dictionary<ENationOfficialType, long> authorityDic = null;
    private Button btnApply;
    private Button btnClosed;
    public CampPanel parentRoot;

    protected override void OnInit()
    {
        base.OnInit();
        btnApply = gameObject.FindChild<Button>("MaskBG/Buttom/ApplyBtn");
        btnClosed = gameObject.FindChild<Button>("MaskBG/Top/CloseBG/BtnClose");
        officialDic = new Dictionary<ENationOfficialType, GameObject>();
        // Covers office types 1 through 4 only.
        for (int i = 1; i < 5; ++i)
        {
            officialDic.Add((ENationOfficialType)i, gameObject.FindChild(string.Format("MaskBG/Buttom/Content/Official{0}", i)));
        }

        BindButton(btnApply, () =>
        {
            MessageHandler.OnLogicSetAuthority(authorityDic);
            Close();
            Destroy(gameObject);
        });

        BindButton(btnClosed, () =>
        {
            Close();
            Destroy(gameObject);
        });
    }

    protected override void OnOpen(params object[] args)
    {
        base.OnOpen(args);
        MessageHandler.OnLogicGetAuthority();

    }

    protected override void OnClose()
    {
        base.OnClose();
        parentRoot.authorityPart = null;
    }

    public void ShowOfficials(Dictionary<ENationOfficialType, long> authorityDic)
    {
        this.authorityDic = authorityDic;
        foreach (var info in ObjectManager.mRole.officialDic)
        {
            // This office type has no slot here and is skipped.
            if (info.Key == ENationOfficialType.NATION_OFFICIAL_ZhHSh)
                continue;
            // An office without a holder name hides its slot.
            if (string.IsNullOrEmpty(info.Value.name))
            {
                officialDic[info.Key].SetActive(false);
            }
            else
            {
                officialDic[info.Key].SetActive(true);
                ShowOfficialAuthority(officialDic[info.Key], info.Key);
                Text name = officialDic[info.Key].FindChild<Text>("Name");
                name.text = info.Value.name;
            }

        }
    }

    void ShowOfficialAuthority(GameObject root, ENationOfficialType officialType)
    {
        long authority = authorityDic[officialType];

        // Button group i controls bit i + 1, so bit 0 is never read; e.g. authority 6 (binary 110)
        // marks groups 0 and 1 as granted.
        List<Transform> list = root.transform.FindChildsLike("Btn");
        for (int i = 0; i < list.Count; ++i)
        {
            int index = i + 1;
            var btnApply = list[i].FindChild<Button>("OfficeBtn");
            var btnDepose = list[i].FindChild<Button>("DeposeBtn");
            // A set bit shows the depose button, and a clear bit shows the grant button.
            bool isOpen = ((authority >> index) & 1) == 1;
            btnApply.gameObject.SetActive(!isOpen);
            btnDepose.gameObject.SetActive(isOpen);
            BindButton(btnApply, () =>
            {
                // Changes only the local dictionary. Nothing is sent until the apply button is
                // pressed.
                authorityDic[officialType] |= 1L << index;
                btnApply.gameObject.SetActive(false);
                btnDepose.gameObject.SetActive(true);
            });
            BindButton(btnDepose, () =>
            {
                authorityDic[officialType] &= ~(1L << index);
                btnApply.gameObject.SetActive(true);
                btnDepose.gameObject.SetActive(false);
            });
        }
    }
}
