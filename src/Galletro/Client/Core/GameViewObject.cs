/*
 * A render-layer object that records, as a plain integer, which view owns it; SetOwner stores the
 * value and GetOwner returns it unchanged.
 */
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
    /*! \file GameViewObject.cs 
     *  \brief 渲染层中的对象类型
     *  \version 1.0
     */
    /*! \class GameViewObject
    *  \brief 渲染层中的对象类型
    *  可以被LGameObjContainer添加的子类，只能是GameView
    */
    public class GameViewObject : LGameObject, IGameObject, IGameViewObject
    {
        /// <summary>
        /// Starts at -1 until SetOwner assigns a view id.
        /// </summary>
        private int m_nOwner = -1; //从属于哪个视口
        public GameViewObject()
        {
        }
        public void SetOwner(int nViewId)
        {
            m_nOwner = nViewId;
        }
        public int GetOwner()
        {
            return m_nOwner;
        }
    }
}
