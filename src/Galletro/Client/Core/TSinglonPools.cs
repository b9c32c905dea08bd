/*
 * A pool whose Create always returns the one shared instance of T and whose Destory only calls
 * Release on it.
 */
namespace Galletro.Client.Core
{
    public class TSinglonPools<T> : TSamplePool<T> where T : class, IReleaseAble , new()
    {
        public TSinglonPools() :
            base(new TSinglonFactory<T>())
        {
        }

        public override void Destory(T p)
        {
            p.Release();
        }
    }

}
