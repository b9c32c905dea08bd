/*
 * Shows one guild log line: UpdateLogItem stores the log record and displays the text the player
 * role builds from it.
 */
namespace pelnerio.mir.client.stacklayout
{
    using UnityEngine.UI;

    using Galletro.Client.CommMessageClass;
    using Galletro.Client.Core;


    public class GuildItemLog : SubPanelLogic
    {
        private Text textLog;          //帮派日志
        private GuildLogUnit data;
        protected override void OnInit()
        {
            base.OnInit();

            textLog = gameObject.FindChild<Text>("Text");
        }
        protected override void OnOpen(object[] showParams)
        {
            base.OnOpen(showParams);
        }
        protected override void OnClose()
        {
            base.OnClose();
        }
        public void UpdateLogItem(GuildLogUnit _data, int index)
        {
            data = _data;
            // Formatting is left entirely to the role's ParseLogUnit, so the row only binds the
            // result.
            BindText(textLog,  ObjectManager.mRole.ParseLogUnit(data));
        }
    }
}
