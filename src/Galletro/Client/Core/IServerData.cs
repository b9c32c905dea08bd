/*
 * Declares the callbacks through which incoming server data reaches the client model: role and
 * menu lists, scene entry, adding and removing objects, property and record updates, views and
 * their items, and position, movement and link changes. Most calls hand over a LoadArchive to read
 * further fields from, often with a count of properties to read. Objects are named by an ObjectID
 * passed by ref.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Util;



namespace Galletro.Client.Core
{
    public interface IServerData
    {
        void OnServerRoleList(List<RoleData> roles);
        void OnServerMenuist(List<MenuData> menuList);
        /// <summary>
        /// Entering a scene returns the new IGameScene and receives the player's ObjectID by ref.
        /// </summary>
        IGameScene OnEntryScene(ref ObjectID playerId, int nPropCount, LoadArchive loadAr);//进入场景
        /// <summary>
        /// A new object arrives with an OuterPost position, an OuterDest destination and its
        /// properties in the archive.
        /// </summary>
        IGameObject OnAddObject(ref ObjectID objid, OuterPost post, OuterDest dest, int nPropCount, LoadArchive loadAr);
        void OnRemoveObject(ref ObjectID objid);
        void OnSceneProperty(LoadArchive loadAr);
        bool OnObjectProperty(int isView, ref ObjectID objid, LoadArchive loadAr);
        /// <summary>
        /// Record callbacks take an int isView, the object id and a record index; OnRecordAddRow
        /// also gives the first row and the number of rows.
        /// </summary>
        void OnRecordAddRow(int isView, ref ObjectID objid, int nIndex, int nRow, int nRows, LoadArchive loadAr);
        void OnRecordDelRow(int isView, ref ObjectID objid, int nIndex, int nRow);
        void OnRecordGrid(int isView, ref ObjectID objid, int nIndex, int nCount, LoadArchive loadAr);
        void OnRecordClear(int isView, ref ObjectID objid, int nIndex);
        /// <summary>
        /// Views are keyed by a UInt32 id, and the items inside them are addressed by index.
        /// </summary>
        IGameView OnCreateView( UInt32 nViewId, int nCapacity, int nPropCount, LoadArchive loadAr );
        void OnDeleteView( UInt32 nViewId );
        void OnViewProperty( UInt32 nViewId, int nPropCount, LoadArchive loadAr );
        IGameObject OnViewObjectAdd(UInt32 nViewId, int nItemIndex, int nPropCount, LoadArchive loadAr);
        bool OnViewObjectChangePos( int nViewId, int nIndex, int nNewIndex );
        void OnViewObjectRemove(UInt32 nViewId, int nItemIndex);
        bool OnLocation(ref ObjectID objid, OuterPost pos);
        bool OnMoving(ref ObjectID objid, OuterDest pos);
        bool OnLinkTo(ref ObjectID self, ref ObjectID target, OuterPost pos);
        bool OnUnLink(ref ObjectID self);
        /// <summary>
        /// Grid form of a location update: a cell index, an orientation, a speed, a mode and
        /// whether the object is moving.
        /// </summary>
        bool OnLocationGrid(ref ObjectID ObjID, uint nGridIndex, float fOrient, float speed, int mode, bool isMoving);
    }
}
