/*
 * Shows one pending guild application. UpdateMemberItem stores the applicant record in applyData
 * and fills in the portrait, name, localized sex and career, level and combat power. The two
 * buttons send accept or refuse requests keyed by the applicant's name. OnInit must run first to
 * find the widgets, and UpdateMemberItem must run before any click, since both handlers read
 * applyData.
 */
namespace pelnerio.mir.client.stacklayout
{
    using UnityEngine.UI;

    using Galletro.Client.CommMessageClass;
    using Galletro.Client.Core;

    public class GuildItemApplyMember : SubPanelLogic
    {
        private Image head;                 //头像
        private Text nameText;                  //名字
        private Text sexText;                  //性别
        private Text levelText;                  //等级
        private Text careerText;                  //职业
        private Text fightText;                  //战力

        private Button agreeBtn;            //添加
        private Button refuseBtn;            //拒绝

        private GuildApplyMemberUnit applyData;
        protected override void OnInit()
        {
            base.OnInit();
            head = this.gameObject.FindChild<Image>("HeadBg/Head");
            nameText = this.gameObject.FindChild<Text>("Text1");
            sexText = this.gameObject.FindChild<Text>("Text2");
            levelText = this.gameObject.FindChild<Text>("Text3");
            careerText = this.gameObject.FindChild<Text>("Text4");
            fightText = this.gameObject.FindChild<Text>("Text5");
            agreeBtn = this.gameObject.FindChild<Button>("Btn1");
            refuseBtn = this.gameObject.FindChild<Button>("Btn2");

            BindButton(agreeBtn, OnClickAgreeBtn, UIBase.ButtonAniType.shake , true , 0f , 118);
            BindButton(refuseBtn, OnClickRefuseBtn, UIBase.ButtonAniType.shake, true, 0f, 118);
        }
        protected override void OnClose()
        {
            nameText = null;
            sexText = null;
            levelText = null;
            careerText = null;
            fightText = null;

            agreeBtn = null;
            refuseBtn = null;
        }
        /// <summary>
        ///  更新
        /// </summary>
        /// <param name="_data"></param>
        public void UpdateMemberItem(GuildApplyMemberUnit _data)
        {
            // A null record is ignored, so the row keeps showing the previous applicant.
            if (_data == null)
            {
                return;
            }
            if (applyData == null)
            {
                applyData = new GuildApplyMemberUnit();
            }

            applyData = _data;
            // The portrait is chosen from the job and sex values.
            BindMaskIcon(head, UtilTools.GetPhotoByJobAndSex(applyData.jobPosition, applyData.sex), null);
            BindText(nameText, applyData.name);
            // Localization keys append the raw values: sex 1 gives CreateRole_Sex_1, and
            // jobPosition 2 gives CreateRole_Career_02 below.
            BindText(sexText, TextManager.GetUIString("CreateRole_Sex_" + applyData.sex));
            BindText(levelText, applyData.level.ToString());
            BindText(careerText, TextManager.GetUIString("CreateRole_Career_0" + applyData.jobPosition));
            BindText(fightText, applyData.fight.ToString());
        }

        private void OnClickAgreeBtn()
        {
            // The name goes through WideStr.Make before sending; accept and refuse identify the
            // applicant only by name.
            MessageHandler.OnLogicAcceptApplyMember(WideStr.Make(applyData.name));
        }

        private void OnClickRefuseBtn()
        {
            MessageHandler.OnLogicRefuseApplyMember(WideStr.Make(applyData.name));
        }
    }
}
