namespace pelnerio.mir.client.stacklayout
{
    using UnityEngine.UI;

    using Galletro.Client.CommMessageClass;
    using Galletro.Client.Core;

    /// <summary>
    /// One join-request row. It shows the applicant's details and can accept or refuse them by
    /// name.
    /// </summary>
    public class GuildItemApplyMember : SubPanelLogic
    {
        private Image head;                 //头像
        private Text text1;                  //名字
        private Text text2;                  //性别
        private Text text3;                  //等级
        private Text text4;                  //职业
        private Text text5;                  //战力

        private Button btn1;            //添加
        private Button btn2;            //拒绝

        private GuildApplyMemberUnit applyData;
        protected override void OnInit()
        {
            base.OnInit();
            head = this.gameObject.FindChild<Image>("HeadBg/Head");
            text1 = this.gameObject.FindChild<Text>("Text1");
            text2 = this.gameObject.FindChild<Text>("Text2");
            text3 = this.gameObject.FindChild<Text>("Text3");
            text4 = this.gameObject.FindChild<Text>("Text4");
            text5 = this.gameObject.FindChild<Text>("Text5");
            btn1 = this.gameObject.FindChild<Button>("Btn1");
            btn2 = this.gameObject.FindChild<Button>("Btn2");

            BindButton(btn1, OnClickAgreeBtn, UIBase.ButtonAniType.shake , true , 0f , 118);
            BindButton(btn2, OnClickRefuseBtn, UIBase.ButtonAniType.shake, true, 0f, 118);
        }
        protected override void OnClose()
        {
            text1 = null;
            text2 = null;
            text3 = null;
            text4 = null;
            text5 = null;

            btn1 = null;
            btn2 = null;
        }
        /// <summary>
        ///  更新
        /// </summary>
        /// <param name="_data"></param>
        public void UpdateMemberItem(GuildApplyMemberUnit _data)
        {
            // A null entry leaves the row showing the previous applicant.
            if (_data == null)
            {
                return;
            }
            if (applyData == null)
            {
                // This new instance is overwritten right away. Only the assignment of _data
                // matters.
                applyData = new GuildApplyMemberUnit();
            }

            applyData = _data;
            BindMaskIcon(head, UtilTools.GetPhotoByJobAndSex(applyData.jobPosition, applyData.sex), null);
            BindText(text1, applyData.name);
            // The text keys are built from raw field values. Career joins "0" to the job, so job 3
            // gives "CreateRole_Career_03".
            BindText(text2, TextManager.GetUIString("CreateRole_Sex_" + applyData.sex));
            BindText(text3, applyData.level.ToString());
            BindText(text4, TextManager.GetUIString("CreateRole_Career_0" + applyData.jobPosition));
            BindText(text5, applyData.fight.ToString());
        }

        private void OnClickAgreeBtn()
        {
            // Requests are identified by the applicant's name, sent as a wide string.
            MessageHandler.OnLogicAcceptApplyMember(WideStr.Make(applyData.name));
        }

        private void OnClickRefuseBtn()
        {
            MessageHandler.OnLogicRefuseApplyMember(WideStr.Make(applyData.name));
        }
    }
}
