/*
 * One red point per snatch treasure template. It shows red when the template grants daily free
 * tries and the record's nextFreeTime has been reached, or when no record exists yet. Record
 * updates for the same template type, and the first time-correction event, recompute the state.
 * They also arm a delay timer that sets the point when the next free time arrives.
 */
namespace RedPoint
{
    public class SnatchItemRedPointTipper : RPTTreeNode
    {
        private SnatchTreasureRecordItem data;
        private SnatchTresureTpl tpl;

        protected override void OnInit()
        {
            base.OnInit();
        }

        protected override void SetListeners()
        {
            ObjectManager.mRole.SnatchTreasureData.OnRecordCallBackDelegate.AppendCalls(OnRefreshSnatchItem);
            UtilTools.CorrectionTime.AppendCalls(InitActivityTimeDown);
        }

        protected override void UnsetListeners()
        {
            ObjectManager.mRole.SnatchTreasureData.OnRecordCallBackDelegate.RemoveCalls(OnRefreshSnatchItem);
            UtilTools.CorrectionTime.RemoveCalls(InitActivityTimeDown);
        }

        protected override void OnEvaluate()
        {
            // tpl must be set through SetTarget before evaluation; a template with no daily free
            // tries never shows red.
            if (tpl.DailyFreeTimes <= 0)
            {
                Update(false);
                return;
            }

            if (data != null)
            {
                Update(data.nextFreeTime <= UtilTools.tick);
            }
            else
            {
                Update(true);
            }
        }

        public void SetTarget(SnatchTresureTpl tpl)
        {
            this.tpl = tpl;
            data = ObjectManager.mRole.SnatchTreasureData.GetValue(tpl.Type);
        }

        void OnRefreshSnatchItem(params object[] args)
        {
            if (args == null)
                return;
            SnatchTreasureRecordItem item = (SnatchTreasureRecordItem)args[0];
            // Every item node appends to the same record delegate, so records for other template
            // types are ignored here.
            if (item.type != tpl.Type)
                return;
            data = item;
            SetRefreshTime();
            ForceRefresh();
        }

        void InitActivityTimeDown(params object[] args)
        {
            // Removes itself on the first call, so time correction is handled once per listener
            // setup.
            UtilTools.CorrectionTime.RemoveCalls(InitActivityTimeDown);
            SetRefreshTime();
            ForceRefresh();
        }

        public void SetRefreshTime()
        {
            if (data != null && tpl.DailyFreeTimes > 0)
            {
                // Example: a nextFreeTime 5000 ahead of UtilTools.tick arms a 5000 delay named
                // after the template type, while a gap of zero or less arms nothing.
                long time = data.nextFreeTime - UtilTools.tick;
                if (time > 0)
                {
                    TimerManager.AddDelayTimer(string.Format("SnatchRedPoint_{0}", tpl.Type), (int)time,
                        new TimerManager.TimerManagerHandler((arg) =>
                        {
                            Update(true);
                        }));
                }
            }
        }
    }
}
