/*
 * Applies a timed change of visibility and UI enabled state to a GameObject, then undoes it when
 * the duration runs out. Initilize records the object's original active state, its UIBehaviour
 * enabled state and, if asked, its Text, and then applies the flag bits. Step adds ticks and
 * either refreshes an elapsed-seconds suffix in the text or calls Finish. Finish restores the
 * recorded values once. Go must be assigned before Initilize.
 */
namespace Galletro.Client.Logic
{
    public class GameBehaviorState : GameBehavior
    {
        /// <summary>
        /// Returns false when Go is null or args is null. An argument of another IGameBehaviorArgs
        /// type fails the cast with an exception.
        /// </summary>
        public override bool Initilize(IGameBehaviorArgs args)
        {
            m_args = (VisualBehaviorStateChange)args;
            if (null == Go)
            {
                return false;
            }

            // The original values are captured before any flag is applied, so Finish can put them
            // back.
            m_bOrigActived = Go.activeSelf;
            m_ui = Go.GetComponent<UnityEngine.EventSystems.UIBehaviour>();
            if (null != m_ui)
            {
                m_bOrigEnabled = m_ui.enabled;
                if (null != m_args && m_args.ShowTime)
                {
                    m_uiText = Go.GetComponent<UnityEngine.UI.Text>();
                    if (null != m_uiText)
                    {
                        m_strOrigText = m_uiText.text;
                    }
                }
            }

            if (null != m_args)
            {
                // Bit 1 activates the object and wins over bit 2, which deactivates it. For the UI
                // component, bit 4 enables it and wins over bit 2, which disables it. For example,
                // Flag 6 deactivates the object but enables its UI component.
                if ((m_args.Flag & 1) == 1)
                {
                    Go.SetActive(true);
                }
                else if ((m_args.Flag & 2) == 2)
                {
                    Go.SetActive(false);
                }

                if (null != m_ui)
                {
                    if ((m_args.Flag & 4) == 4)
                    {
                        m_ui.enabled = true;
                    }
                    else if ((m_args.Flag & 2) == 2)
                    {
                        m_ui.enabled = false;
                    }
                }

                // A Duration of zero or less marks the behavior finished now, so Finish returns
                // early and the change is never reverted.
                m_bFinished = m_args.Duration <= 0;
            }
            return null != m_args;
        }


        public override void Step(int nTick)
        {
            m_nElapsed += nTick;
            if (m_nElapsed < m_args.Duration)
            {
                if (null != m_uiText)
                {
                    // Appends the elapsed time in whole seconds to the original text, e.g. 2500 ms
                    // of ticks on "Name" shows "Name(2s)".
                    string szNew = string.Format("{0}({1}s)", m_strOrigText, m_nElapsed/1000);
                    m_uiText.text = szNew;
                }
            }
            else
            {
                Finish();
            }
        }


        public override bool IsFinish() 
        {
            return m_bFinished;
        }


        public override void Finish()
        {
            // Makes later calls, such as Step ticking on past Duration, do nothing.
            if (m_bFinished)
            {
                //already call finish, do not repeat
                return;
            }

            m_bFinished = true;
            if (null == Go)
            {
                return;
            }

            Go.SetActive(m_bOrigActived);
            if (null != m_ui)
            {
                m_ui.enabled = m_bOrigEnabled;
            }

            if (null != m_uiText)
            {
                m_uiText.text = m_strOrigText;
            }
        }


        private VisualBehaviorStateChange m_args;
        private int m_nElapsed = 0;
        private string m_strOrigText = string.Empty;
        private UnityEngine.EventSystems.UIBehaviour m_ui;
        private UnityEngine.UI.Text m_uiText;
        private bool m_bOrigActived = false;
        private bool m_bOrigEnabled = false;
        private bool m_bFinished = false;
    }
}
