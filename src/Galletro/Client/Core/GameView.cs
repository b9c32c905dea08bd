namespace Galletro.Client.Core
{
    /*! \file GameView.cs 
     *  \brief 实现客户端渲染层
     *  \version 1.0
     */

    /*! \class GameView
    *  \brief 客户端界面渲染层对象
    *  继承自GameObjContainer，限定了子对象只能为GameViewObject，并限定容量.
    */
    public class GameView : GameObjectContainer, IGameObject, IGameObjectContainer, IGameView
    {
        private int m_nCapacity = 32; //容量
        public GameView()
        {
            // Children are set to be destroyed when they are removed from this view, so a removed
            // view object should not be used again.
            SetDestoryOnRemove(true);
        }
				
				/// <summary>
        /// 设置容量
        /// </summary>
        /// <param name="nCapacity">容量</param>
        public void SetCapacity(int nCapacity)
        {
            m_nCapacity = nCapacity;
        }
				
				/// <summary>
        /// 获取容量
        /// </summary> 
        /// <returns>int</returns>
        /// <remarks>每个GameView需要不同容量</remarks>
        public int GetCapacity()
        {
            return m_nCapacity;
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="ident">标识符</param>
        /// <param name="obj">被添加的物件</param>
        /// <returns>bool</returns>
        /// <remarks>需要判定GameView容量</remarks>
        public override bool AddObject(string ident, IGameObject obj)
        {
            // Only view objects may join a view; any other object is turned down before the
            // capacity check.
            IGameViewObject gameViewObject = obj as IGameViewObject;
            if (gameViewObject == null)
            {
                return false;
            }

            // Capacity is a strict upper bound: with capacity 32, the 33rd add returns false.
            // Lowering the capacity below the current count only blocks later adds and removes
            // nothing.
            if (GetCapacity() > ObjectCount())
            {
                return base.AddObject(ident, obj);
            }

            return false;
        }
    }   
}
