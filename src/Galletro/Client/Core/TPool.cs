/*
 * Provides object pools behind ITPool: TPool reuses returned objects from a stack and builds new
 * ones through an ITPoolFactory, TPoolEx calls Release on objects before pooling them, TThreadPool
 * serialises calls to another pool under a lock, and TSamplePool creates through its factory
 * without keeping anything. TPoolFactory is the plain factory that builds objects with new.
 */
namespace Galletro.Client.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 对象构造工厂
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TPoolFactory<T> : ITPoolFactory<T> where T :new()
    {
        /// <summary>
        /// For a value type default(T) is not null, so that default is returned; for a reference
        /// type it is null and a new instance is constructed.
        /// </summary>
        public T Create()
        {
            T obj = default(T);
            if (obj != null)
            {
                obj = default(T);
                return obj;
            }
            return new T();
        }
    }

    public class TPool<T> : ITPool<T>
    {
        protected Stack<T> m_pFreeList = new Stack<T>();    //空闲对象池

        protected ITPoolFactory<T> m_pFactory = null;       //对象构造工厂
        /// <summary>
        /// Once the free stack holds this many objects, Destory drops further objects instead of
        /// pushing them.
        /// </summary>
        protected int m_nMaxPools = 0;                      //对象池中最多可以容纳的对象数
        protected int m_nInitPools = 0;                     //对象池初始化要缓存的对象个数，在TPool构造函数中将容器内创建出这么多的对象

        public TPool(ITPoolFactory<T> pFactoy, int nMaxPools = 1024, int nInitPools = 0)
        {
            m_pFactory = pFactoy;

            m_nMaxPools = nMaxPools;
            m_nInitPools = nInitPools;
            // An initial count above the maximum is cut to it: a maximum of 1024 with 2000
            // requested prefills 1024.
            if (m_nInitPools > m_nMaxPools)
            {
                m_nInitPools = m_nMaxPools;
            }

            for (int i = 0; i < m_nInitPools; ++i)
            {
                T pNew = RealCreate();
                m_pFreeList.Push(pNew);
            }

        }

        // 构造对象
        public virtual T Create()
        {
            // The most recently returned object is handed out first, since the free list is a
            // stack.
            if (m_pFreeList.Count > 0)
            {
                return m_pFreeList.Pop();
            }

            return RealCreate();
        }

        // 析构对象
        public virtual void Destory(T p)
        {
            if (m_pFreeList.Count < m_nMaxPools)
            {
                m_pFreeList.Push(p);
            }
        }

        // 清空资源
        public void Purge( bool bRemoveAll = false )
        {
            // Pops down to the initial count, or to zero with bRemoveAll: with 10 free objects and
            // an initial count of 4, 6 are removed from the stack.
            int nInitPools = m_nInitPools;
            if(bRemoveAll)
            {
                nInitPools = 0;
            }
            while(m_pFreeList.Count > nInitPools)
            {
                m_pFreeList.Pop();
            }
        }

        protected T RealCreate()
        {
            return m_pFactory.Create();
        } 
    }

    /// <summary>
    /// 扩展对象池
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class TPoolEx<T> : TPool<T> where T : IReleaseAble
    {
        public TPoolEx( ITPoolFactory<T> pFactoy = null, int nMaxPools = 1024, int nInitPools = 0) 
            : base(pFactoy, nMaxPools, nInitPools)
        {
        }

        //只是回收到池里面,将其资源回收
        public override void Destory(T p)
        {
            //释放对象
            p.Release();
            // Release runs before the base class checks capacity, so an object dropped because the
            // pool is full has still been released.
            base.Destory(p);
        }
    }

     public class TThreadPool<T> : ITPool<T>
    {
        private ITPool<T> m_pImpPool = null;

        public TThreadPool(ITPool<T> pImp)
        {
            m_pImpPool = pImp;
        }

        public T Create()
        {
            // The lock is on this wrapper, so calls are serialised only among callers that share
            // the same TThreadPool instance.
            lock(this)
            {
                return m_pImpPool.Create();
            }
        }

        public void Destory(T p)
        {
            lock (this)
            {
                m_pImpPool.Destory(p);
            }
        }

        public void Purge(bool bAll)
        {
            lock (this)
            {
                m_pImpPool.Purge(bAll);
            }
        }
    }

    /// <summary>
    /// 简单对象池，通过对象工厂构造对象
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public  class TSamplePool<T> : ITPool<T>
    {
        protected ITPoolFactory<T> m_pFactory = null;            // 对象工厂

        public TSamplePool(ITPoolFactory<T> pFactory)
        {
            m_pFactory = pFactory;
        }

        /// <summary>
        /// Every call goes to the factory; Destory and Purge below keep nothing, so this pool
        /// itself never reuses an object.
        /// </summary>
        public virtual T Create()
        {
            return m_pFactory.Create();
        }
        
        // 不管用
        public virtual void Destory(T p)
        {
        }

        public void Purge(bool bAll)
        {
        }
    }
}
