/*
 * A login stage bound to a LogicLogin by SetLogic, which must be called before OnFinish or
 * OnFailed because both dereference m_login.
 */
namespace Galletro.Client.Logic
{
	public class LoginBaseStage : LogicStage {

		protected LogicLogin m_login ;
		public LoginBaseStage() : base()
		{
		}

		public void SetLogic(LogicLogin logic) 
		{
			m_login = logic;
		}

		public LogicLogin GetLogic()
		{
			return m_login;
		}

		protected virtual void OnFinish(LogicStage nextAtage)
		{
			m_login.StageSeq.ReplaceStage(nextAtage);
		}

		/// <summary>
		/// Clears the sequence's current stage, then reports the result through LoginCB if one is
		/// set.
		/// </summary>
		protected virtual void OnFailed(EmLoginResult result, string errorCode="")
		{
			m_login.StageSeq.ReplaceStage(null);
			if (m_login.LoginCB != null) {
				m_login.LoginCB(result,errorCode);
			}
		}
	}
}
