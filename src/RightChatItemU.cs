/*
 * Renders a right-side chat entry. It builds the name line from the message type, lets the base
 * ChatItem fill the rest, and on removal returns its GameObject to the Prefab_RightChatItemU pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class RightChatItemU : ChatItem
{
    public override void Init()
    {
        base.Init();
    }

    public override void SetContent(ChatInfo chatdata)
    {
        string nameStr = chatdata.name;
        // Private messages show a formatted target name. Every other type gets the right-side line
        // built from country title, VIP, time and nation.
        if (chatdata.type == ChatType.Private)
        {
            nameStr = ChatModule.GetFormatPrivateContent(chatdata.targetName, false);
        }
        else
        {
            nameStr = GenerateFormatContentRight((int)chatdata.type, chatdata.CountryTitle, chatdata.name, chatdata.vip, chatdata.showTime, chatdata.nation);
        }

        mName.text = nameStr;

        base.SetContent(chatdata);
    }

    /// <summary>
    /// 回收自己
    /// </summary>
    public override void DestroySelf()
    {
        base.DestroySelf();
        PoolManagerUtils.PushPrefab(PoolManagerUtils.PoolKey.Prefab_RightChatItemU, gameObject);
    }
}
