/*
 * Base for login stages that run one HTTP request at a time. HttpRequest starts an asynchronous
 * request and starts a timer. Update polls the request each tick and passes the finished result to
 * OnHttpFinish or OnHttpException. A non-null m_httpResult means a request is in flight and blocks
 * a second one, and Exit cancels it.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Net;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Logic
{
	public abstract class HttpStage : LoginBaseStage
	{
		protected HttpAsyncResult m_httpResult = null;
		private PerformanceCounter m_counter = new PerformanceCounter();
		public string Url = string.Empty;

		protected HttpStage() : base()
		{
		}

		//发送http请求
		protected bool HttpRequest(string url, Dictionary<string, string> argsList = null, string method = "GET")
		{
			return HttpRequest(url, argsList, method, null);
		}

		/// <summary>
		/// Returns false, without starting the timer, when a request is already pending or
		/// RequestAsync returns null.
		/// </summary>
		protected bool HttpRequest(string url, Dictionary<string, string> argsList, string method, Dictionary<string, string> header)
		{
			if (m_httpResult != null)
			{
				return false;
			}
			
			m_httpResult = HttpClient.RequestAsync(url, argsList, null, method, header, 30000, 30000);
			UnityEngine.Debug.Log("http request :" + url);
			if (m_httpResult == null)
			{
				return false;
			}

			m_counter.Start();	//开始计时
			
			return true;
			
		}

		public override void Exit()
		{
			if (m_httpResult != null && !m_httpResult.IsCompleted())
			{
				m_httpResult.Cancel();
			}
			m_httpResult = null;

			// The counter is stopped on exit even if no request was ever started.
			m_counter.Stop();	//停掉计时器
		}

		//tick刷新
		public override void Update(int nTick)
		{
			if (m_httpResult != null)
			{
				// A cancelled request is dropped without calling either handler.
				if (m_httpResult.IsCanceled())
				{
					//用户取消
					m_httpResult = null;
				}
				else if (m_httpResult.IsCompleted())
				{	//成功和失败统一在回来的地方处理

					long elapsedTicks = m_counter.Reset();	//获取耗时
					// For example, 2,500,000 ticks / 10,000 ticks per millisecond = 250 ms, which
					// is over 200 and logs a warning naming Url.
					long time = elapsedTicks / TimeSpan.TicksPerMillisecond;
					if (time > 200) {
						m_login.GetAppGame().TraceLog(LOG_TYPE.WarnningLog, "request url '{0}' consume ticks: {1}({2}ms)", Url, elapsedTicks, time);
					}

					// Cleared before the handler runs, so a handler may call HttpRequest again.
					HttpAsyncResult result = m_httpResult;
					m_httpResult = null;
					if (!result.IsException())
					{	//调用子类处理
						OnHttpFinish(result, result.HttpContent);
					}
					else
					{
						UnityEngine.Debug.Log("Http State got Exception :" + result.GetErrMsg());
						//调用子类处理
						OnHttpException(result, result.GetErrMsg());
					}
					
				}
			}

		}

		protected abstract void OnHttpFinish(HttpAsyncResult result, string data);
		protected abstract void OnHttpException(HttpAsyncResult result, string msg);

		


	}
}
