/*
 * Base for logic modules that keep the Game passed to Initilize and register with it for per-tick
 * updates. StartUpdate and StopUpdate flip m_isUpdating, so AddUpdater and RemoveUpdater run once
 * per change however often they are called. Both need Initilize first, because they use m_appGame.
 */
using Galletro.Client.Core;

namespace Galletro.Client.Logic
{
    public abstract class LogicBase : IUpdater
    {
        protected Game m_appGame = null;
        protected bool m_isUpdating = false;

        public abstract EmLogicType GetLogicType();

        protected LogicBase()
        {
        }

        public virtual bool Initilize(Game appGame)
        {
            m_appGame = appGame;
            return true;
        }

        public Game GetAppGame()
        {
            return m_appGame;
        }

        public virtual void Release()
        {
        }

        public virtual void Update(int nTick)
        {
            
        }

        public virtual void StartUpdate()
        {
            if (false == m_isUpdating)
            {
                m_isUpdating = true;
                m_appGame.AddUpdater(this);
            }
        }

        public virtual void StopUpdate()
        {
            if (m_isUpdating)
            {
                m_isUpdating = false;
                m_appGame.RemoveUpdater(this);
            }
        }

        public bool IsUpdating()
        {
            return m_isUpdating;
        }
    }
}
