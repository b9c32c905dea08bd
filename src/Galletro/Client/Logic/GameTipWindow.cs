/*
 * Maps the game's tip-window interface onto SystemPrompt message boxes and the UIManager loading
 * panel. Style bit 8 makes title and content go through TextManager before display. Flag or button
 * values pick between a single-button box and a two-button CANCEL_OK box. The chosen id is passed
 * back through the caller's handler.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace Galletro.Client.Logic
{
	public class GameTipWindow : IGameTipWindow
	{
		public void ShowMessageTip(string title, string content, int nFlag, int style)
        {
            // Same box as ShowMessageBox, with a handler that ignores the result.
            ShowMessageBox(title, content, nFlag, new System.Action<int>(id => { }), style);
        }


		public void ShowMessageBox(string title, string content, int nFlag, Action<int> handler, int style)
        {

			// With style bit 8, content is a text key. A system string is used if one exists.
			// Otherwise an error code is extracted, e.g. "TipErrorCode_105" becomes the
			// "TipErrorCode" text followed by " (105)". Any other content is replaced by the
			// generic "TipErrorCode" text alone.
			if ((style & 8) == 8) {
				title = TextManager.GetString(title);
				if (TextManager.HasSysString(content)) {

					content = TextManager.GetSysString(content);
				}
				else if (content.Contains("TipErrorCode_"))
				{//系统发送的系统错误code
					string codeString =content.Replace("TipErrorCode_", string.Empty);
					content = string.Format("{0} ({1})", TextManager.GetString("TipErrorCode"), codeString);//系统错误类型+code
				}
				else
				{
					content = TextManager.GetString("TipErrorCode");
				}
			}
			
			// A flag that is exactly one of these single bits gets a one-button box that reports
			// nFlag back.
			if (nFlag == 16 || nFlag == 1 || nFlag == 4 || nFlag == 32 || nFlag == 2 || nFlag == 8)
            {
				SystemPrompt.ShowMsgBox(title, content, PromptType.Style.OK, data =>
                {
                    if (handler != null)
                    {
                        handler(nFlag);
                    }
                },null,null,null,string.Empty, string.Empty,true);
            }
			else if ((nFlag & 16) == 16 && (nFlag & 32) == 32)
            {
				SystemPrompt.ShowMsgBox(title, content, PromptType.Style.CANCEL_OK, data =>
                {
                    if (handler != null)
                    {
                        handler(16);
                    }
                }, null, data =>
                {
					if(handler!=null)
					{
						handler(32);
					}
                }, null, string.Empty, string.Empty, true);
            }
			else if ((nFlag & 1) == 1 && (nFlag & 2) == 2)
            {
				SystemPrompt.ShowMsgBox(title, content, PromptType.Style.CANCEL_OK, data =>
                {
                    if (handler != null)
                    {
						handler(1);
                    }
                }, null, data =>
                {
					if(handler!=null)
					{
						handler(2);
					}
                }, null, string.Empty, string.Empty, true);
            }
			else if ((nFlag & 4) == 4 && (nFlag & 8) == 8)
			{
				SystemPrompt.ShowMsgBox(title, content, PromptType.Style.CANCEL_OK, data =>
			                                        {
					if (handler != null)
					{
						handler(4);
					}
				}, null, data =>
				{
					if(handler!=null)
					{
						handler(8);
					}
				}, null, string.Empty, string.Empty, true);
			}else{
				// Reached for flags such as 0 or 5 (1|4) that are neither a single listed bit nor
				// a full pair.
				throw new System.NotImplementedException("don't support tip flag");
			}

		
		}



        /// <summary>
        /// Like ShowMessageBox, but the button ids and captions come from btns. Untranslatable
        /// content here becomes the generic error text with no code extraction.
        /// </summary>
        public void ShowMessageBoxEx(string title, string content, List<TipBtnInfo> btns, Action<int> handler, int style)
        {
			if ((style & 8) == 8) {
				title = TextManager.GetString(title);
				content = TextManager.HasSysString(content) ? TextManager.GetSysString(content) : TextManager.GetString("TipErrorCode");
			}

            // One entry gives a single button. Otherwise only the first two entries are used, the
            // first going to the first callback and caption. An empty list makes btns[0] throw.
            if (btns.Count == 1)
            {
                int nId = btns[0].ID;
                string szText = btns[0].BtnText;
                if (szText == null)
                {
                    // Null captions are replaced by empty strings before they reach ShowMsgBox.
                    szText = string.Empty;                    
                }
                SystemPrompt.ShowMsgBox(title, content, PromptType.Style.OK, data =>
                {
                    if (handler != null)
                    {
                        handler(nId);
                    }
                },  null, null, null, szText, string.Empty, true);

            }
            else
            {
                int nIdOK = btns[0].ID;
                int nIdCancel = btns[1].ID;
                string szOK = btns[0].BtnText;
                string szCancel = btns[1].BtnText;
                if (szOK == null)
                {
                    szOK = string.Empty;                  
                }
                if (szCancel == null)
                {
                    szCancel = string.Empty;
                }
				
                SystemPrompt.ShowMsgBox(title, content, PromptType.Style.CANCEL_OK, data =>
                {
                    if (handler != null)
                    {
                        handler(nIdOK);
                    }
                }, null, data =>
                {
                   if(handler!=null)
                   {
                        handler(nIdCancel);
                   }
                }, null, szOK, szCancel, true);
            }
        }

		/// <summary>
		/// Always returns 0, so HideLoadding with that id passes its nLoadingId &gt;= 0 check and
		/// hides the panel.
		/// </summary>
		public int ShowLoadding(string strMsg, bool bTranslateText=false, int style=0)
        {
			if (bTranslateText) {
				strMsg = TextManager.GetString (strMsg);
			}
			UIManager.OpenUILoadingPanel (strMsg, false);
            return 0;
        }


        public void HideLoadding(int nLoadingId)
        {
            if (nLoadingId >= 0)
            {
				UIManager.HideUILoadingPanel (false);
            }
        }

        public int ShowProcess(int nMinValue, int nMaxValue, string strMsg, bool bTranslateText = false, int style = 0)
        {
            return -1;
        }

        public void UpdateProcess(int nProcessId, int nValue)
        {

        }


        public void HideProcess(int nProcessId)
        {

        }
	}
}
