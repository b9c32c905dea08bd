/*
 * Badge node whose init, child and release hooks all do nothing.
 */
using UnityEngine;

namespace RedPoint
{
	public class CharacterRedPointTipper : RPTTreeNode {

		protected override void OnInit()
		{
		}

		protected override void OnEffectByChild(int childIndex)
		{
		}

		protected override void OnRelease()
		{
		}
	}
}
