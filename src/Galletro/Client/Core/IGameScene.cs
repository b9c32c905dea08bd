/*
 * Declares the scene model: scene objects carry a position, an orientation, a grid cell, a
 * movement destination and mode, and a link to another ident with a link position. The scene
 * itself is a property object with a 2D center, objects keyed by ident, views opened and closed by
 * a uint id, and the current player.
 */
using System;

using Galletro.Client.Core.Util;
namespace Galletro.Client.Core
{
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

        float GetPosiX();
        float GetPosiY();
        float GetPosiZ();
        float GetOrient();
        /// <summary>
        /// Location is set either by coordinates with an orientation, or by a grid index with an
        /// orientation.
        /// </summary>
        void SetLocation(float x, float y, float z, float orient);
        void SetLocation(int gridIndex, float orient);

        // 目标与移动
        float GetDestX();
        float GetDestY();
        float GetDestZZ();
        float GetDestOrient();
        float GetMoveSpeed();
        /// <summary>
        /// The full form takes coordinates, orientation and motion values; the grid form takes only
        /// a cell, an orientation and a move speed.
        /// </summary>
        void SetDestination(float x, float y, float z, float orient, float moveSpeed, float rotateSpeed, float jumpSpeed, float gravity);
        void SetDestination(int gridIndex, float orient, float moveSpeed);
        int GetMode();
        void SetMode(int mode);

        // 跳转
        void SetLinkIdent(string ident);
        void SetLinkPos(float x, float y, float z, float orient);
    }

    public interface IGameScene : 
        IGameObject
    {
	    void GetCenter(ref float x, ref float y);
	    void SetCenter(float x, float y);

        bool AddObject(string ident, IGameObject obj);
        bool RemoveObject(string ident);
        IGameObject GetObject(string ident);
        int ObjectCount();

        IGameView GetView(string view_ident);
        IGameViewObject GetViewObject(string view_ident, string item_ident);
        IGameSceneObject GetCurrentPlayer();
        /// <summary>
        /// Opening a view takes its uint id and a row count and returns the IGameView; CloeseView
        /// takes the same id.
        /// </summary>
        IGameView OpenView( uint nViewId, int nRows );
        void CloeseView( uint nViewId );
    }
}
