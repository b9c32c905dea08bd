using System;

using Galletro.Client.Core.Util;
namespace Galletro.Client.Core
{
    /// <summary>
    /// Scene objects keep a position and an orientation as three floats each, plus a grid index.
    /// </summary>
    public interface IGameSceneObject : IGameObject
    {

    	// 位置
		bool GetPosion(ref float x, ref float y, ref float z);
		void SetPosition(float x, float y, float z);
		bool GetOrient(ref float x, ref float y, ref float z);
		void SetOrient(float x, float y, float z);

        // 格子
        UInt32 GetIndex();
        int GetIndexX();
        int GetIndexY();
    }

    public interface IGameScene : 
        IGameObject
    {
	    void GetCenter(ref float x, ref float y);
	    void SetCenter(float x, float y);

        IGameObject GetObject(string ident);
        int ObjectCount();

        IGameView GetView(string view_ident);
        IGameViewObject GetViewObject(string view_ident, string item_ident);
        IGameSceneObject GetCurrentPlayer();
        /// <summary>
        /// Takes a uint view id, while IGameViewObject.GetOwner returns int.
        /// </summary>
        IGameView OpenView( uint nViewId, int nRows );
        void CloeseView( uint nViewId );
    }
}
