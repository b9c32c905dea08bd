/*
 * Runs one child stage at a time. ReplaceStage only records the next stage; the switch (Exit on
 * the old stage, then Enter on the new one) happens at the start of the next Update, so a stage
 * can call it from its own Update. Several calls before an Update keep only the last, and null
 * leaves nothing running.
 */
namespace Galletro.Client.Logic
{
	public class SequenceStage : LogicStage
	{
		//运行阶段
		private LogicStage m_pRunStage;
		//下个阶段
		private LogicStage m_pNextStage;
		//是否要切换阶段
		private bool m_bNextStage;

		public SequenceStage() : base()
		{	
		}

		public override void Enter()
		{
			base.Enter();
			if (m_pRunStage != null)
			{
				m_pRunStage.Enter();
			}
		}

		public override void Exit()
		{
			if (m_pRunStage != null)
			{
				m_pRunStage.Exit();
			}
			m_pRunStage = null;
			m_pNextStage = null;
			base.Exit();
		}

		public override void Update(int nTick)
		{
			if (m_bNextStage)
			{
				m_bNextStage = false;
				if (m_pRunStage != null)
				{	
					m_pRunStage.Exit();
				}

				m_pRunStage = m_pNextStage;
				m_pNextStage = null;
				if (m_pRunStage != null)
				{
					m_pRunStage.Enter();
				}
			}
			if (m_pRunStage != null)
			{
				m_pRunStage.Update(nTick);
			}
		}

		public void ReplaceStage(LogicStage nextStage)
		{
			m_bNextStage = true;
			m_pNextStage = nextStage;
		}
	}
}
