/*
 * Refine leaf under the equipment node; it takes no target and its evaluation always reports
 * false.
 */
namespace RedPoint
{
    public class EquipRefineRedPointTipper : RPTTreeNode
    {
        protected override void OnInit()
        {
            funcType = CRoleObject.FuncType.Refine;
        }


        protected override void OnEvaluate()
        {
            Update(false);
        }
    }
}
