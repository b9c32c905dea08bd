/*
 * Gives each T a single shared TEventsPool instance, created when the type is initialized. The
 * private constructor prevents any other instance from being made.
 */
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
	public class TEventsPool<T>: TSinglonPools<T> where T: class, IReleaseAble, new()
	{
	private static TEventsPool<T> ms_pInstance = new TEventsPool<T>();
	private TEventsPool() {}
	public static TEventsPool<T> Instance()
	{
		return ms_pInstance;
	}
	}
}
