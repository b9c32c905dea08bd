/*
 * Shows a connecting overlay while a login connection is in progress. Listeners added in
 * Initialize show it when a connect begins and hide it on login success, scene entry, connect end
 * or after 45 seconds, whichever comes first; Release removes them.
 */
using Galletro.Client.Core;
using Galletro.Client.Logic;
using Galletro.Client.Core.Object;

namespace Galletro.Client.Logic
{
	public class LogicLoginUI
	{
		public Game GameApp;

		/// <summary>
		/// -1 means no overlay is shown; any other value is the id returned by ShowLoadding and
		/// needed to hide it.
		/// </summary>
		private int m_nLoaddingId = -1;
        private string m_strGameLoginTimerKey = "__Fx_Game_Login_Timer__";
        public LogicLoginUI()
		{
		}

		public void Initialize(Game instance)
		{
			GameApp = instance;

            Events<SysEventServerLoginSucceed>.AddListener(OnLoginSucceed);
            Events<SysEventServerEntryScene>.AddListener(OnEntryScene);
            Events<ClientEventConnectBegin>.AddListener(OnConnectBegin);
            Events<ClientEventConnectEnd>.AddListener(OnConnectEnd);
		}

		public void Release()
		{
            Events<SysEventServerLoginSucceed>.RemoveListener(OnLoginSucceed);
            Events<SysEventServerEntryScene>.RemoveListener(OnEntryScene);
            Events<ClientEventConnectBegin>.RemoveListener(OnConnectBegin);
            Events<ClientEventConnectEnd>.RemoveListener(OnConnectEnd);
        }

        void OnLoginSucceed(SysEventServerLoginSucceed suceed)
        {
            OnHideLoginUI();
        }

        void OnEntryScene(SysEventServerEntryScene entry)
        {
            // Entering the scene also marks the game as playing before hiding the overlay.
            GameApp.GameState = EmGameState.EM_GAME_STATE_GAMING;
            OnHideLoginUI();
        }

        void OnConnectBegin(ClientEventConnectBegin begin)
        {
            OnShowLoginUI();
        }

        void OnConnectEnd(ClientEventConnectEnd end)
        {
            OnHideLoginUI();
        }

        // 显示登陆相关提示
        void OnShowLoginUI()
        {
            // A second connect-begin while the overlay is up is ignored, so neither the overlay
            // nor the timeout is stacked or restarted.
            if(m_nLoaddingId != -1)
            {
                return;
            }

            m_nLoaddingId = GameApp.ShowLoadding(PropmtTipText.LOADDING_TIP_CONNECTING, true);

            GameApp.VisualController.OnSetUIState(1, 8);

            TimerManager.AddDelayTimer(m_strGameLoginTimerKey, 45f, OnLoginTimeout);
        }

        // 隐藏界面处理
        void OnHideLoginUI()
        {
            if(m_nLoaddingId != -1)
            {
                GameApp.HideLoadding(m_nLoaddingId);
                m_nLoaddingId = -1;
            }

            // The timer is destroyed on every hide, including the hide it triggered itself, and
            // the UI state is reset even when no overlay was shown.
            TimerManager.Destroy(m_strGameLoginTimerKey);

            GameApp.VisualController.OnSetUIState(1, 4);
        }

        // 登陆超时
        void OnLoginTimeout(params object[] args)
        {
            OnHideLoginUI();
        }
    } // end class LogicLoginUI
}
