/*
 * Provides per-type static holders: TGlobalVar exposes a settable static field, TSinglton creates
 * one instance of T for each T in a static field, and TSinglonFactory returns that same instance
 * from every Create.
 */
namespace Galletro.Client.Core
{
    public class TGlobalVar<T>
    {
        public static T ms_pObject;
    }

    public class TSinglton<T> where T : class, new()
    {
        private static T ms_pObject = new T();

        public static T Instance()
        {
            return ms_pObject;
        }
    }


    /// <summary>
    /// 单例对象工厂
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TSinglonFactory<T> : TSinglton<T> , ITPoolFactory<T> where T : class, new()
    {
        public T Create() 
        {
            return Instance();
        }
    }

} 
