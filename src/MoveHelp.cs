/*
 * Moves the role to its current path-finding target by spending one fly item and sending a custom
 * move command with the target coordinates.
 */
using UnityEngine;
public class MoveHelp
{
	public static bool playedEffect;
	public static string flyItem = "Item_Fly_Happy";
	public static void FlyGoto()
	{
		if(!ObjectManager.mRole.HaveEnoughItem(flyItem,1,true,FlyGoto))
		{
			SystemText.ShowNoneSystemText("FlyGoto_Tips",true);
			return;
		}
		Vector3 pos = ObjectManager.mRole.mDynamicUnit.pathFindTarget;
		GameCommand.SendCustom(CustomHeader.CLIENT_CUSTOMMSG_MOVE_TO,new object[]{0,pos.x,pos.y,pos.z});
		FindRoadTool.BreakAutoMove();
		playedEffect = true;
	}
}
