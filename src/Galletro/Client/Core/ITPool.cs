/*
 * Declares a generic pool with Create, Destory and Purge, and a factory that makes new items.
 */
namespace Galletro.Client.Core
{
    public interface ITPoolFactory<T>
    {
        T Create();
    }

    public interface ITPool<T>
    {
        T Create();
        void Destory( T p );
        void Purge(bool bAll);
    }
}
