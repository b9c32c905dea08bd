/*
 * Runs several child stages side by side, updating each one on every tick. AddStage and
 * RemoveStage only queue changes, which are applied at the start of the next Update. The run list
 * is therefore never changed while it is being walked, even when a child adds or removes stages
 * from its own Update.
 */
using System;
using System.Collections.Generic;

namespace Galletro.Client.Logic
{
	public class ParallelStage : LogicStage
	{
		
		private List<LogicStage> m_pRunList = new List<LogicStage>();
		private List<LogicStage> m_pNewList = new List<LogicStage>();
		private List<LogicStage> m_pRemoveList = new List<LogicStage>();

		public ParallelStage() : base()
		{	
		}

		public override void Enter()
		{
			base.Enter();
			foreach (LogicStage stage in m_pRunList)
			{
				stage.Enter();
			}

			
		}

		public override void Exit()
		{
			foreach (LogicStage stage in m_pRunList)
			{
				stage.Exit();
			}
			m_pRunList.Clear();
			m_pNewList.Clear();
			m_pRemoveList.Clear();

			base.Exit();
		}

		public override void Update(int nTick)
		{
			//process remove staged list
			for (int i = 0; i < m_pRemoveList.Count; i++)
			{
				LogicStage stage = m_pRemoveList[i];
				// A queued stage that is not running is ignored here, so duplicate removal
				// requests do no harm.
				if (m_pRunList.Remove(stage))
				{	//移除之后才能调用stage.Exit()，防止循环处理
					stage.Exit();
				}
			}
			m_pRemoveList.Clear();

 			//process add staged list
			for (int i = 0; i < m_pNewList.Count; i++)
			{
				LogicStage stage = m_pNewList[i];
				stage.Enter();
				m_pRunList.Add(stage);
			}
			m_pNewList.Clear();

			//run the run stage list
			for (int i = 0; i < m_pRunList.Count; i++)
			{
				LogicStage stage = m_pRunList[i];
				stage.Update(nTick);
			}
		}

		public bool AddStage(LogicStage newStage)
		{
			if (m_pRunList.Contains(newStage))
			{
				return false;
			}

			if (m_pNewList.Contains(newStage))
			{
				return false;
			}

			m_pNewList.Add(newStage);
			return true;
		}

		/// <summary>
		/// Always returns true, even for a stage that is neither pending nor running.
		/// </summary>
		public bool RemoveStage(LogicStage removeStage)
		{
			if (m_pNewList.Contains(removeStage))
			{	//仍然在等待阶段，暂时不跳转，直接移除
				m_pNewList.Remove(removeStage);
				return true;
			}

			m_pRemoveList.Add(removeStage);
			return true;
		}
	}
}
