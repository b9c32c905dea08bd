/*
 * A settings dialog that lets the player switch chat channels on or off. OnInit collects one
 * Toggle per child of Root/Toggles. Each time the panel opens, every toggle is set from
 * ChatModule's stored state for the channel its index maps to. The confirm button writes all
 * toggle states back through ChatModule and then hides the panel, and GetChatType turns a toggle
 * index into a ChatType value through the ChatStateType order.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>  
/// Description: 聊天频道设置面板  
/// </summary>
public class ChatChannelSetPanel : PanelLogic
{
    public enum ChatStateType
    {
        World,
        Country,
        Guild,
        Team,
        Private,
        System,
        VoiceCountry,
        VoiceGuild,
        VoiceTeam,
        VoiceWorld,
        None
    }

    #region Define
    private Toggle[] toggles;
    #endregion

    #region Property
    #endregion

    #region Function
    public ChatChannelSetPanel() : base("ChatChannelSetPanel") { }

    protected override void OnInit()
    {
        base.OnInit();
        Transform togglesRoot = gameObject.FindChild<Transform>("Root/Toggles");
        // The array is sized only on the first init. Later calls refill the same slots.
        if (toggles == null)
        {
            toggles = new Toggle[togglesRoot.childCount];
        }
        for (int i = 0; i < togglesRoot.childCount; i++)
        {
            toggles[i] = togglesRoot.GetChild(i).GetComponent<Toggle>();
        }

        BindButton("CancelBtn", HideSelf);
        BindButton("ConfirmBtn", OnClickConfrimBtn);
    }

    protected override void OnOpen(object[] showParams)
    {
        base.OnOpen(showParams);
        RefreshToggles();
    }
    protected override void OnClose(bool pushSelf)
    {
        base.OnClose(pushSelf);
    }

    void RefreshToggles()
    {
        // Exactly six toggles are expected, one for each index from 0 to 5 (World through System).
        // Any other count closes the panel without touching channel state.
        if (toggles.Length!=6)
        {
            LogSystem.Log("The toggle's count isn't equal with localData");
            HideSelf();
            return;
        }
        for (int i = 0; i < toggles.Length; i++)
        {
            if (toggles[i]!=null)
            {
                toggles[i].isOn = ChatModule.CheckChannelState(GetChatType(i));
            }
        }
    }

    void OnClickConfrimBtn()
    {
        for (int i = 0; i < toggles.Length; i++)
        {
            // Only the final toggle's call passes the extra true argument, so that argument goes
            // with the last write of the batch.
            if (i==toggles.Length-1)
            {
               ChatModule.SetChannelToggle(ObjectManager.mRole.Name, GetChatType(i), toggles[i].isOn, true);
               }
            else
            {
               ChatModule.SetChannelToggle(ObjectManager.mRole.Name, GetChatType(i), toggles[i].isOn);
            }
        }
        HideSelf();
    }

    int GetChatType(int index)
    {
        // The index is cast to ChatStateType, so toggle order in the hierarchy must follow the
        // enum order: index 1 gives Country and index 5 gives System.
        ChatStateType type = (ChatStateType)index;
        switch (type)
        {
            case ChatStateType.Country:
                return (int)ChatType.Country;
            case ChatStateType.World:
                return (int)ChatType.World;
            case ChatStateType.VoiceCountry:
                return (int)ChatType.Country_SubChannel;
            case ChatStateType.Guild:
                return (int)ChatType.Guild;
            case ChatStateType.VoiceGuild:
                return (int)ChatType.Guild_SubChannel;
            case ChatStateType.Private:
                return (int)ChatType.Private;
            case ChatStateType.VoiceWorld:
                return (int)ChatType.World_SubChannel;
            case ChatStateType.System:
                return (int)ChatType.System;
            case ChatStateType.Team:
                return (int)ChatType.Team;
            case ChatStateType.VoiceTeam:
                return (int)ChatType.Team_SubChannel;
            // Values with no case here, such as None or an index past the enum, return 100.
            default:
                return 100;
        }
    }
    #endregion
}
