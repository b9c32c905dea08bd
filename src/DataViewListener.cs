/*
 * Serves as a base for modules that watch server views: every view hook here is an empty virtual
 * except on_view_addObject. That method attaches the shared ViewObjectListener to each added
 * object, and the listener forwards the object's property and table events to the owner's virtual
 * hooks. Subclasses override the hooks they need and must call base.on_view_addObject, or no
 * per-object callbacks arrive.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core;
using Galletro.Client.Core.Util;
using Galletro.Client.Logic;

//其他模块继承IDataViewListener这个接口，关注某些View的数据，例如技能管理器。
public class DataViewListener : IDataViewListener
{
    /// <summary>
    /// Holds one UserDelegate per property name; registrations for a name are chained onto one
    /// delegate.
    /// </summary>
    protected Dictionary<string, UserDelegate> viewObjPropChangedDelegates = new Dictionary<string, UserDelegate>();
    public DataViewListener()
    {
        // m_viewListener is created by its field initializer before this body runs, so Owner can
        // be set here.
        m_viewListener.Owner = this;

    }
    #region IDataViewListener 成员

    public virtual void on_create_view(string view_id, int capacity)
    {
    }

    public virtual void on_delete_view(string view_id)
    {
    }

    public virtual void on_view_property(string view_id, int count)
    {
    }

    public virtual void on_view_addObject(string view_id, string obj_index)
    {
        // Returns silently when the view or the object is missing, and then no listener is
        // attached.
        IGameView view = Instance.Get<Game>().GetCore().GetView(view_id);
        if (view == null)
        {
            return;
        }
        IGameObject obj = view.GetObject(obj_index);
        if (obj != null)
        {
            obj.SetDataListener(m_viewListener);
        }
    }

    public virtual void on_view_removeObject(string view_id, string obj_index)
    {

    }

    public virtual void ReadViewProperty(string propName, ref object propValue)
    {

    }

    /// <summary>
    /// A second registration for the same property appends to the existing delegate instead of
    /// replacing it.
    /// </summary>
    public virtual void RegistViewObjPropChangedCallBack(string propName, UserDelegate.OnCallBack callBack)
    {
        if (viewObjPropChangedDelegates.ContainsKey(propName))
            viewObjPropChangedDelegates[propName].AppendCalls(callBack);
        else
        {
            UserDelegate temp = new UserDelegate();
            temp.AppendCalls(callBack);
            viewObjPropChangedDelegates.Add(propName, temp);
        }
    }

    public virtual void on_view_object_prop_add(IGameObject obj, string strName, VarData value)
    {
    }

    public virtual void on_view_object_prop_changed(IGameObject obj, string strName, VarData value)
    {
    }

    public virtual void on_view_object_table_add(IGameObject obj, GameTable table)
    {
    }

    public virtual void on_view_object_table_clear(IGameObject obj, GameTable table)
    {
    }

    public virtual void on_view_object_table_new_row(IGameObject obj, GameTable table, int nRow)
    {
    }

    public virtual void on_view_object_table_removed(IGameObject obj, string strName)
    {
    }

    public virtual void on_view_object_table_remove_row(IGameObject obj, GameTable table, int nRow)
    {
    }

    public virtual void on_view_object_table_value_changed(IGameObject obj, GameTable table, int nRow, int nCol)
    {
    }


    public virtual void ReadViewObjectProperty(IGameObject obj, string propName, ref System.Object propValue)
    {
    }

    #endregion
    /// <summary>
    /// One listener instance is shared by every object this owner watches; the obj argument on each
    /// callback tells them apart.
    /// </summary>
    private ViewObjectListener m_viewListener = new ViewObjectListener();
    protected class ViewObjectListener : IGamePropDataListener, IGameTableDataListener, IGameObjectDataListener
    {
        public DataViewListener Owner;

        public ViewObjectListener()
        {

        }

        public void OnPropAdd(IGameObject obj, string strName, VarData value)
        {
            Owner.on_view_object_prop_add(obj, strName, value);
        }

        public void OnPropValueChanged(IGameObject obj, string strName, VarData value)
        {
            Owner.on_view_object_prop_changed(obj, strName, value);
        }

        public void OnTableAdd(IGameObject obj, GameTable table)
        {
            Owner.on_view_object_table_add(obj, table);
        }

        public void OnTableClear(IGameObject obj, GameTable table)
        {
            Owner.on_view_object_table_clear(obj, table);
        }

        public void OnTableNewRow(IGameObject obj, GameTable table, int nRow)
        {
            Owner.on_view_object_table_new_row(obj, table, nRow);
        }

        public void OnTableRemoved(IGameObject obj, string strName)
        {
            Owner.on_view_object_table_removed(obj, strName);
        }

        public void OnTableRemovRow(IGameObject obj, GameTable table, int nRow)
        {
            Owner.on_view_object_table_remove_row(obj, table, nRow);
        }

        public void OnTableValueChanged(IGameObject obj, GameTable table, int nRow, int nCol)
        {
            Owner.on_view_object_table_value_changed(obj, table, nRow, nCol);

        }
    }
}
