/*
 * Drives the mystical book red point, which mirrors mysticalBookActiveData.IsBookRedPoint().
 * Callbacks on both the book record data and the book active data force a refresh on any record
 * change, whatever its mode. UnsetListeners unregisters both callbacks together.
 */
namespace RedPoint
{
    public class MysticalBookRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            // funcType is assigned before base.OnInit runs.
            funcType = CRoleObject.FuncType.MysticalBook;
            base.OnInit();
            Instance.Get<RedPointTiperManager>().RegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MysticalBookTipper, this);
        }

        protected override void SetListeners()
        {
            base.SetListeners();
            ObjectManager.mRole.mysticalBookRecordData.RegistCallback(BookAddCallBack);
            ObjectManager.mRole.mysticalBookActiveData.RegistCallback(BookActiveCallBack);

            // The node is evaluated directly once after registration, so existing book data is
            // shown at once.
            OnEvaluate();
        }

        void BookAddCallBack(RecordMode mode, int itemKey, MysticalBookItem ItemData)
        {
            ForceRefresh();
        }

        void BookActiveCallBack(RecordMode mode, int itemKey, MysticalBookActiveRecordItem ItemData)
        {
            ForceRefresh();
        }

        protected override void OnEvaluate()
        {
            base.OnEvaluate();
            Update(ObjectManager.mRole.mysticalBookActiveData.IsBookRedPoint());
        }

        protected override void UnsetListeners()
        {
            base.UnsetListeners();
            ObjectManager.mRole.mysticalBookRecordData.UnRegistCallback(BookAddCallBack);
            ObjectManager.mRole.mysticalBookActiveData.UnRegistCallback(BookActiveCallBack);
        }

        protected override void OnRelease()
        {
            Instance.Get<RedPointTiperManager>().UnRegistRedPointTipper(RedPointTiperManager.RedPointTippperKind.MysticalBookTipper);
        }
    }
}
