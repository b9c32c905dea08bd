/*
 * Fills in a chat line shown on the left side: it decides whether the sender's head image is
 * clickable and builds the name label from the chat type, then hands the rest of the message to
 * the base chat item; destroying it returns the object to its pool.
 */
using UnityEngine;


public class LeftChatItem : ChatItem
{
    public LeftChatItem()
        : base()
    {

    }

    public override void Init()
    {
        base.Init();

        
    }

    public override void SetContent(ChatInfo chatdata)
    {
        // Items are pooled and reused, so head listeners from an earlier use are cleared before
        // rebinding; otherwise one click would fire once per past use.
        mHead.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        if (chatdata.type != ChatType.System &&
            chatdata.type != ChatType.Guild_System &&
            chatdata.type != ChatType.Team_System &&
            chatdata.name != TextManager.GetUIString("Chat_BtnSystem"))
        {
            BindButton(mHead.GetComponent<UnityEngine.UI.Button>(), OnClickHeadImage, UIBase.ButtonAniType.shake);
        }
        string txt = chatdata.name;
        if (chatdata.type == ChatType.Speaker)
        {
            txt = GenerateFormatContentSpeaker(chatdata.CountryTitle, chatdata.name, chatdata.vip, chatdata.showTime, chatdata.nation);
        }
        else
        {
            switch (chatdata.type)
            {
                case ChatType.Private:
                    txt = ChatModule.GetFormatPrivateContent(chatdata.name, true);
                    break;
                default:
                    // Messages that carry the player's own role name keep the plain name.
                    if (chatdata.name != ObjectManager.mRole.Name)
                        txt = GenerateFormatContentLeft((int)chatdata.type, chatdata.CountryTitle, chatdata.name, chatdata.vip,chatdata.showTime,chatdata.nation);
                    break;
            }
        }

        mName.text = txt;

        base.SetContent(chatdata);
    }

    public override void DestroySelf()
    {
        base.DestroySelf();
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_LeftChatItemU, gameObject);
    }
}
