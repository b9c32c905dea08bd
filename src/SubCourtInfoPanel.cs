/*
 * Binds the court rank info button to its handler at init; open and close only defer to the
 * SubPanelLogic base.
 */
using Client;
using Galletro.CampBattle;
using UnityEngine.UI;
public class SubCourtInfoPanel : SubPanelLogic
{
    override protected void OnInit()
    {
        base.OnInit();

        BindButton("BtnCourtRankInfo", OnClickCourtRankInfoBtn);
    }
    override protected void OnOpen(params object[] args)
    {
        base.OnOpen(args);
    }
    override protected void OnClose()
    {
        base.OnClose();
    }
    private void OnClickCourtRankInfoBtn()
    {

    }
}
