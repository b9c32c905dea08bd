/*
 * Routes server view events to listeners registered per view id. The four Sys events are
 * subscribed in Initialize and removed in Release. Each event handler turns the numeric ViewId
 * into a string, requires the core to know that view, and then calls every registered listener in
 * turn. Each listener call sits in its own try/catch, so an exception is logged and the remaining
 * listeners still run. On create, the view gets this object as its data listener; on delete, the
 * listener is cleared. Of the data-listener callbacks, only OnPropValueChanged forwards anything.
 */
using System.Collections.Generic;
using UnityEngine;
using Galletro.Client.Core;
using Galletro.Client.Logic;
using Galletro.Client.Core.Util;
using Galletro.TABLE;
using Galletro.Message;
using Galletro.Client;

public class ViewSystem : IGamePropDataListener, IGameTableDataListener, IGameObjectDataListener
{
    /// <summary>
    /// Keys are view ids in string form, for example ViewId 5 becomes "5". OnPropValueChanged uses
    /// obj.GetIdent() as the key, so the two forms must match for property changes to arrive.
    /// </summary>
    Dictionary<string, List<IDataViewListener>> mViews = new Dictionary<string, List<IDataViewListener>>();

    public ViewSystem()
    {

    }

    public void Initialize()
    {
        Events<SysEventServerCreateView>.AddListener(OnCreateView);
        Events<SysEventServerDelView>.AddListener(OnDeleteView);
        Events<SysEventServerViewAddObject>.AddListener(OnViewAddObject);
        Events<SysEventServerViewRemoveObject>.AddListener(OnViewRemoveObject);
    }

    /// <summary>
    /// Removes the same four handlers added by Initialize, then drops every registration, so
    /// listeners must register again after a later Initialize.
    /// </summary>
    public void Release()
    {
        Events<SysEventServerCreateView>.RemoveListener(OnCreateView);
        Events<SysEventServerDelView>.RemoveListener(OnDeleteView);
        Events<SysEventServerViewAddObject>.RemoveListener(OnViewAddObject);
        Events<SysEventServerViewRemoveObject>.RemoveListener(OnViewRemoveObject);
        mViews.Clear();
    }

    /// <summary>
    /// Registering the same listener twice for one id has no effect. Listeners may register before
    /// the view exists, which lets them receive on_create_view.
    /// </summary>
    public void RegistViewCallback(string strViewID, IDataViewListener view)
    {
        if (mViews.ContainsKey(strViewID))
        {
            if (!mViews[strViewID].Contains(view))
            {
                mViews[strViewID].Add(view);
            }
        }
        else
        {
            mViews[strViewID] = new List<IDataViewListener>();
            mViews[strViewID].Add(view);
        }
    }

    /// <summary>
    /// Does nothing when the id or listener is unknown. An emptied list stays in the map under its
    /// id.
    /// </summary>
    public void UnRegistViewCallback(string strViewID, IDataViewListener view)
    {
        if (mViews.ContainsKey(strViewID) && mViews[strViewID].Contains(view))
        {
            mViews[strViewID].Remove(view);
        }
    }

    private void OnCreateView(SysEventServerCreateView view)
    {
        string strViewId = view.ViewId.ToString();

        IGameView pView = Instance.Get<Game>().GetCore().GetView(strViewId);
        // When the core has no such view, no listener is told about the event.
        if (pView == null)
        {
            return;
        }

        // Makes this object the view's data listener so that its IGamePropDataListener and
        // IGameTableDataListener methods can be called for the view.
        pView.SetDataListener(this);

        List<IDataViewListener> viewCbList;
        if (mViews.TryGetValue(strViewId, out viewCbList))
        {
            if (viewCbList != null)
            {
                for (int i = 0; i < viewCbList.Count; i++)
                {
                    if (viewCbList[i] != null)
                    {
                        // Capacity comes straight from the server event and is passed through
                        // unchanged.
                        try { viewCbList[i].on_create_view(strViewId, view.Capacity); }
                        catch (System.Exception e)
                        { LogSystem.LogError(e.ToString()); }
                    }
                }
            }
        }
    }

    private void OnDeleteView(SysEventServerDelView view)
    {
        string strViewId = view.ViewId.ToString();

        IGameView pView = Instance.Get<Game>().GetCore().GetView(strViewId);
        if (pView == null)
        {
            return;
        }

        // Passing null detaches this object from the view before listeners hear about the
        // deletion.
        pView.SetDataListener(null);

        List<IDataViewListener> viewCbList;
        if (mViews.TryGetValue(strViewId, out viewCbList))
        {
            if (viewCbList != null)
            {
                for (int i = 0; i < viewCbList.Count; i++)
                {
                    if (viewCbList[i] != null)
                    {
                        try { viewCbList[i].on_delete_view(strViewId); }
                        catch (System.Exception e)
                        { LogSystem.LogError(e.ToString()); }
                    }
                }
            }
        }
    }

    private void OnViewAddObject(SysEventServerViewAddObject view)
    {
        string strViewId = view.ViewId.ToString();

        IGameView pView = Instance.Get<Game>().GetCore().GetView(strViewId);
        if (pView == null)
        {
            return;
        }

        // The slot index is sent to listeners as a string, for example ItemIndex 3 becomes "3".
        string strIndex = view.ItemIndex.ToString();

        List<IDataViewListener> viewCbList;
        if (mViews.TryGetValue(strViewId, out viewCbList))
        {
            if (viewCbList != null)
            {
                for (int i = 0; i < viewCbList.Count; i++)
                {
                    if (viewCbList[i] != null)
                    {
                        try { viewCbList[i].on_view_addObject(strViewId, strIndex); }
                        catch (System.Exception e)
                        { LogSystem.LogError(e.ToString()); }
                    }
                }
            }
        }
    }

    private void OnViewRemoveObject(SysEventServerViewRemoveObject view)
    {
        string strViewId = view.ViewId.ToString();

        IGameView pView = Instance.Get<Game>().GetCore().GetView(strViewId);
        if (pView == null)
        {
            return;
        }

        string strIndex = view.ItemIndex.ToString();

        List<IDataViewListener> viewCbList;
        if (mViews.TryGetValue(strViewId, out viewCbList))
        {
            if (viewCbList != null)
            {
                for (int i = 0; i < viewCbList.Count; i++)
                {
                    if (viewCbList[i] != null)
                    {
                        try { viewCbList[i].on_view_removeObject(strViewId, strIndex); }
                        catch (System.Exception e)
                        { LogSystem.LogError(e.ToString()); }
                    }
                }
            }
        }

        //移除物体事件回调
        IGameObject pObj = pView.GetObject(view.ItemIndex.ToString());
        // The object's own data listener is cleared only after every listener has received
        // on_view_removeObject.
        if (pObj != null)
        {
            pObj.SetDataListener(null);
        }
    }

    /// <summary>
    /// Property additions are ignored; only value changes are forwarded.
    /// </summary>
    public void OnPropAdd(IGameObject obj, string strName, VarData value) { }

    public void OnPropValueChanged(IGameObject obj, string strName, VarData value)
    {
        List<IDataViewListener> viewCbList;
        // The lookup uses the changed object's identity as a view id, so changes on objects with
        // no registration under that id are dropped.
        if (mViews.TryGetValue(obj.GetIdent(), out viewCbList))
        {
            if (viewCbList != null)
            {
                for (int i = 0; i < viewCbList.Count; i++)
                {
                    if (viewCbList[i] != null)
                    {
                        // The property name and the new value are not passed on; listeners receive
                        // only the ident and the constant 1.
                        try { viewCbList[i].on_view_property(obj.GetIdent(), 1); }
                        catch (System.Exception e)
                        { LogSystem.LogError(e.ToString()); }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The table callbacks have empty bodies and exist only to satisfy IGameTableDataListener, so
    /// table changes never reach view listeners.
    /// </summary>
    public void OnTableAdd(IGameObject obj, GameTable table) { }
    public void OnTableNewRow(IGameObject obj, GameTable table, int nRow) { }
    public void OnTableRemovRow(IGameObject obj, GameTable table, int nRow) { }
    public void OnTableValueChanged(IGameObject obj, GameTable table, int nRow, int nCol) { }
    public void OnTableClear(IGameObject obj, GameTable table) { }
    public void OnTableRemoved(IGameObject obj, string strName) { }

}
