/*
 * Keeps a client scene as a container of objects looked up by string ident: views are stored under
 * the decimal string of their numeric id, and the player's own object under playerIdent. A center
 * point is stored alongside and read back through ref parameters. The scene's GameSceneListener is
 * passed to the base container as its data listener. Of the listener's callbacks, only property
 * value changes do anything: they call the delegates registered for that property name, passing
 * only the name and not the changed object.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

namespace Galletro.Client.Core
{
    public class GameScene : GameObjectContainer, IGameScene
    {
        public GameSceneListener gameSceneListener = new GameSceneListener();

        public GameScene() : base()
        {
            // Both calls configure the base container before any object is added.
            SetDestoryOnRemove(true);
            SetDataListener(gameSceneListener);
        }

        // Ident of the player's own object, set by GameCore.NewScene.
        public string playerIdent = string.Empty;
        private float m_fCenterX;
        private float m_fCenterY;

        /// <summary>
        /// Copies the stored center into x and y, so callers need initialized variables to pass by
        /// ref.
        /// </summary>
        public void GetCenter(ref float x, ref float y)
        {
            x = m_fCenterX;
            y = m_fCenterY;
        }

        public void SetCenter(float x, float y)
        {
            m_fCenterX = x;
            m_fCenterY = y;
        }

        public IGameView GetView(string view_ident)
        {
            // Yields null both when no object has this ident and when the object is not an
            // IGameView.
            return GetObject(view_ident) as IGameView;
        }

        public IGameViewObject GetViewObject(string view_ident, string item_ident)
        {
            IGameView view = GetView(view_ident);
            // Null if either the view or the item is missing, or if the item is not an
            // IGameViewObject.
            return view == null ? null : view.GetObject(item_ident) as IGameViewObject;
        }

        public IGameSceneObject GetCurrentPlayer()
        {
            return GetObject(playerIdent) as IGameSceneObject;
        }

        public IGameView OpenView(uint nViewId, int nRows)
        {
            GameView view = new GameView();
            view.SetCapacity(nRows);
            // The key is the id's decimal string, so view 7 is stored as "7" and must be looked up
            // with GetView("7").
            AddObject(nViewId.ToString(), view);
            return view;
        }

        public void CloeseView(uint nViewId)
        {
            // Uses the same decimal-string key as OpenView.
            RemoveObject(nViewId.ToString());
        }
    }

    public class GameSceneListener : IGamePropDataListener, IGameTableDataListener, IGameObjectDataListener
    {

        /// <summary>
        /// Maps a property name to its subscribers; a name is present only while its list is
        /// non-empty.
        /// </summary>
        private Dictionary<string, List<OnPropChange>> mPropChangeDicts = new Dictionary<string, List<OnPropChange>>();

        public void OnPropAdd(IGameObject obj, string strName, VarData value)
        {

        }

        public delegate void OnPropChange(string strPropName);

        public void RegistPropChange(string strPropName, OnPropChange onPropChange)
        {
            if (mPropChangeDicts.ContainsKey(strPropName))
            {
                List<OnPropChange> dict = mPropChangeDicts[strPropName];
                // Delegate equality compares target and method, so registering the same handler
                // twice for one name keeps one entry.
                if (!dict.Contains(onPropChange)) dict.Add(onPropChange);
            }
            else
            {
                List<OnPropChange> lstOnPropChange = new List<OnPropChange>();
                lstOnPropChange.Add(onPropChange);
                mPropChangeDicts.Add(strPropName, lstOnPropChange);
            }
        }

        public void UnRegistPropChange(string strPropName, OnPropChange onPropChange)
        {
            if (mPropChangeDicts.ContainsKey(strPropName))
            {
                List<OnPropChange> dict = mPropChangeDicts[strPropName];

                if (dict.Contains(onPropChange))
                {
                    dict.Remove(onPropChange);
                }

                // Dropping the emptied list lets OnPropValueChanged return at its first check for
                // that name.
                if (dict.Count == 0) mPropChangeDicts.Remove(strPropName);
            }
        }

        public void OnPropValueChanged(IGameObject obj, string strName, VarData value)
        {
            if (!mPropChangeDicts.ContainsKey(strName)) return;

            List<OnPropChange> list = mPropChangeDicts[strName];

            if (list == null) return;

            // Count is read on every pass, so a subscriber added during dispatch is also called
            // this time; when a removal during dispatch shifts the list, the index is stepped back
            // so the next subscriber is still called.
            for (int i = 0; i < list.Count; ++i)
            {
                OnPropChange func = list[i];
                if (func != null)
                {
                    try
                    {
                        func(strName);
                    }
                    catch (Exception e)
                    {
                        // A throwing subscriber is logged and does not stop the remaining
                        // subscribers.
                        if (e != null)
                        {
                            LogSystem.LogError(e.ToString());
                        }                       
                    }

                    // For example, with [a, b, c], if a unregisters itself, the list becomes [b,
                    // c]; list[0] is b, not a, so i drops to -1, and ++i then calls b at index 0.
                    if (i >= list.Count || list[i] != func) --i;
                   
                }
            }
        }

        public void OnTableAdd(IGameObject obj, GameTable table)
        {

        }

        public void OnTableClear(IGameObject obj, GameTable table)
        {

        }

        public void OnTableNewRow(IGameObject obj, GameTable table, int nRow)
        {

        }

        public void OnTableRemoved(IGameObject obj, string strName)
        {

        }

        public void OnTableRemovRow(IGameObject obj, GameTable table, int nRow)
        {

        }

        public void OnTableValueChanged(IGameObject obj, GameTable table, int nRow, int nCol)
        {

        }
    }

}
