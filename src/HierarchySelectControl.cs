/*
 * When the selection changes while m_isStart is set and the scene is playing, tells the dynamic
 * unit of each remembered selected object to finish showing its paths, skipping null objects and
 * units.
 */
using System.Collections.Generic;
using UnityEngine;

public class HierarchySelectControl : MonoBehaviour
{
	public bool m_isStart = true;

	private List<CGameObject> m_lastSelectObjs = new List<CGameObject>();

	private void Start()
	{
	}

	private void OnChangeSelectObj()
	{
		if (this.m_isStart && GameScene.isPlaying)
		{
			this.ShowPaths();
		}
	}

	private void ShowPaths()
	{
		if (this.m_lastSelectObjs.Count > 0)
		{
			for (int i = 0; i < this.m_lastSelectObjs.Count; i++)
			{
				CGameObject cGameObject = this.m_lastSelectObjs[i];
				if (cGameObject != null && cGameObject.mDynamicUnit != null)
				{
					cGameObject.mDynamicUnit.FinishShowPaths();
				}
			}
		}
	}
}
