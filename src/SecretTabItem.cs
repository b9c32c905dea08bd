/*
 * Fills one chapter tab of a secret list from a SecretTagParam. OnInit caches the child widgets.
 * OnOpen sets the title, background sprite, lock cover and red dot, then binds the button. OnClose
 * drops the cached references. An unlocked chapter runs the caller's action on click, while a
 * locked one shows which task opens it.
 */
using Galletro.Client.Core;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SecretTabItem : SubPanelLogic
{
    /// <summary>
    /// Passed as the first open parameter. When none is given, OnOpen uses a default instance,
    /// which means chapter 0, locked, no action and no red dot.
    /// </summary>
    public class SecretTagParam
    {
        public int chapter;
        public bool unlock;
        public UnityAction btnAction;
        public bool showRed;
    }

    private Text m_itemTitle;
    private Button m_enter;
	private UGUISprite m_bg;
    private GameObject mLock;

    private GameObject redPoint;

    private int m_chapter;
    private bool m_unlock;

	protected override void OnInit()
	{
		m_bg = gameObject.FindChild<UGUISprite>("NormalBG");
        m_itemTitle = GetText("Title_Text");
        m_enter = GetButton("Title/ItemBtn");
        mLock = gameObject.FindChild("Title/Bg");
	    redPoint = gameObject.FindChild("RedPoint");
    }

    protected override void OnOpen(object[] showParams)
    {
        var param = new SecretTagParam();
        if (showParams.Length > 0)
            param = (SecretTagParam)showParams[0];

        m_chapter = param.chapter;
        m_unlock = param.unlock;
	    redPoint.SetActive(param.showRed);

        m_itemTitle.text = string.Format(TextManager.GetUIString("SecretTabItem_Title"), TextManager.GetUIString("Num" + m_chapter));
		// The sprite parts are "zj", the chapter padded to three digits and "_01" only when
		// unlocked, so unlocked chapter 5 passes "zj", "005" and "_01".
		m_bg.spriteName = UtilTools.StringBuilder("zj", m_chapter.ToString("000"), m_unlock ? "_01":string.Empty);

        if (m_unlock)
        {
            mLock.SetActive(false);
            BindButton(m_enter, param.btnAction);
        }
        else
        {
            var nation = 0;
            ObjectManager.mRole.mDataObject.QueryPropInt("Nation", ref nation);
            // The unlock task comes from the chapter's first secret entry: NeedTask_CT when the
            // role's Nation is 1, NeedTask_JH for any other value, including the default 0.
            var taskID = nation == 1 ? ObjectManager.mRole.GetSecretListByChaper(m_chapter)[0].NeedTask_CT : ObjectManager.mRole.GetSecretListByChaper(m_chapter)[0].NeedTask_JH;

            mLock.SetActive(true);
            BindButton(m_enter, () =>
            {
                SystemText.ShowNoneSystemText(string.Format(TextManager.GetUIString("SecretCloneSelectPanel_Lock"), TaskManager.GetString(TemplateManager.GetTemplateData<TaskData>().GetTemplate(taskID).Title)));
            });
        }
        gameObject.SetActive(true);
    }

    protected override void OnClose()
    {
        base.OnClose();
        m_itemTitle = null;
        m_enter = null;
        m_bg = null;
        mLock = null;

        m_chapter = 0;
        m_unlock = false;
    }

    public void ChangeBGScale(int cloneNum)
    {

    }
}
