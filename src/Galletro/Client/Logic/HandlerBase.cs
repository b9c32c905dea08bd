/*
 * Base for logic handlers. Initilize binds a typed LogicBase and fails on null. GetAppGame goes
 * through that logic, so it needs Initilize first and fails after Release.
 */
namespace Galletro.Client.Logic
{
    public class HandlerBase<TLogic> : IHandlerBase where TLogic : LogicBase
    {
        protected TLogic m_logic = null;

        public virtual bool Initilize(LogicBase logic)
        {
            m_logic = (TLogic)logic;
            return (null != m_logic);
        }

        public virtual bool Release()
        {
            if (null != m_logic)
                m_logic = null;

            return true;
        }

        public Game GetAppGame()
        {
            return m_logic.GetAppGame();
        }

        public virtual void Update(int nTick)
        {
        }
    }
}
