/*
 * Shows a mail red point when any mail in the role's mMailsData is unread or has an attachment. It
 * is re-evaluated when the role's updateMail callback fires or when its single
 * FriendRedPointTipper child changes. The node registers with RedPointTiperManager under
 * MailRedPointTipper on init and unregisters on release.
 */
namespace RedPoint
{
    public class MailRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            InitChildList(1);

            FriendRedPointTipper panel = new FriendRedPointTipper();
            panel.Init(this, 0);
            this.AddChild(panel, 0);

            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MailRedPointTipper, this, 0);
        }
        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MailRedPointTipper, 0);
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.updateMail.AppendCalls(RefreshMailData);
        }

        protected override void UnsetListeners()
        {
            ObjectManager.mRole.updateMail.RemoveCalls(RefreshMailData);
        }

        protected override void OnEvaluate()
        {
            bool state = false;
            for (int i = 0; i < ObjectManager.mRole.mMailsData.Count; i++)
            {
                // Mails are looked up through the key list mList in index order. Null entries are
                // skipped, and the first unread mail or mail with an attachment ends the scan.
                MailData mailData = ObjectManager.mRole.mMailsData[ObjectManager.mRole.mMailsData.mList[i]];
                if (mailData == null)
                    continue;
                if (mailData.isRead == 0)
                {
                    state = true;
                    break;
                }
                else if (mailData.hasAttachment == 1)
                {
                    state = true;
                    break;
                }

            }
            // With no mails, or with none matching, the state is false.
            Update(state);
        }

        protected override void OnEffectByChild(int childIndex)
        {
            ForceRefresh();
        }

        private void RefreshMailData(object[] args)
        {
            ForceRefresh();
        }
    }
}
