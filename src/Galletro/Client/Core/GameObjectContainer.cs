using System;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
	/// <summary>
	/// A game object that holds child objects by string ident. All storage and lookup is delegated
	/// to an internal GameObjectManager.
	/// </summary>
	public class GameObjectContainer : LGameObject, IGameObject, IGameObjectContainer
	{
		protected GameObjectManager m_manager = new GameObjectManager();

		public GameObjectContainer()
		{
		}

		/// <summary>
		/// 指定对象是否存在
		/// </summary>
		/// <returns></returns>
		public bool FindObject(string ident)
		{
			return m_manager.FindObject(ident);
		}

		/// <summary>
		/// 添加物体
		/// </summary>
		/// <param name="ident"></param>
		/// <param name="obj"></param>
		/// <returns></returns>
		public virtual bool AddObject(string ident, IGameObject obj)
		{
			return m_manager.AddObject(ident, obj);
		}

		/// <summary>
		/// 删除物体
		/// </summary>
		/// <param name="ident"></param>
		/// <returns></returns>
		public bool RemoveObject(string ident)
		{
			return m_manager.RemoveObject(ident);
		}

		/// <summary>
		/// 获取物体
		/// </summary>
		/// <param name="ident"></param>
		/// <returns></returns>
		public IGameObject GetObject(string ident)
		{
			return m_manager.GetObject(ident);
		}

		/// <summary>
		/// 清空所有物体
		/// </summary>
		public void ClearObjects()
		{
			m_manager.ClearObjects();
		}

		/// <summary>
		/// 获取物体key列表
		/// </summary>
		/// <returns></returns>
		public void GetObjectKeys(ref VarList result)
		{
			m_manager.GetObjectKeys(ref result);
		}

		/// <summary>
		/// 获取物体数量
		/// </summary>
		/// <returns></returns>
		public int ObjectCount()
		{
			return m_manager.ObjectCount();
		}

		/// <summary>
		/// 交换两个物体的位置
		/// </summary>
		/// <param name="firstIdent"></param>
		/// <param name="secondIdent"></param>
		/// <returns></returns>
		public bool SwapIdent(string firstIdent, string secondIdent)
		{
			return m_manager.SwapIdent(firstIdent, secondIdent);
		}

		/// <summary>
		/// 设置删除对象时是否重置对象
		/// </summary>
		/// <param name="bDestory"></param>
		public void SetDestoryOnRemove(bool bDestory)
		{
			// When enabled, objects removed from the container are Reset through __OnRemoveObject.
			// When disabled, they are left untouched, so callers can keep reusing them.
			if (bDestory)
			{
				m_manager.OnRemoveObject = new GameObjectManager.EventRemoveObject(__OnRemoveObject);
			}
			else
			{
				m_manager.OnRemoveObject = null;
			}
		}

		public void Foreach(Func<string, IGameObject, bool> prep)
		{
			m_manager.Foreach(prep);
		}

		public List<IGameObject> GetObjectList()
        {
			return m_manager.GetObjectList();
        }

		private void __OnRemoveObject(IGameObject obj)
		{
			// An object that is not an LGameObject yields null here, so the null check
			// below skips it as well as null entries.
			LGameObject gobj = obj as LGameObject;
			if (gobj != null)
			{
				gobj.Reset();
			}
		}
	}
}
