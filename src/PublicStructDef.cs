/*
 * Merges a server reply that arrives in numbered segments into one list. Each segment holds the
 * total count at position 1 and its own index at position 2. ThirdRoleData keeps the segments and
 * a callback, and subclasses override ToView to parse the merged list. The mount subclass keeps
 * only the first mount record and then runs the callback.
 */
using System;
using System.Collections.Generic;
using Galletro.Client.Core.Util;

public class ThirdRoleData
{

    private Dictionary<int, VarList> mVarLists = new Dictionary<int, VarList>();
    protected VarList fullData;
    private int curCount = 0;
    protected bool bFinish = false;
    protected Action RefreshPanel;

    public ThirdRoleData()
    {

    }
    /// <summary>
    /// Resets the collector so that a new segment sequence can start again from index 0.
    /// </summary>
    public void BaseInfoInit()
    {
        bFinish = false;
        curCount = 0;
        mVarLists = new Dictionary<int, VarList>();
        fullData = null;
    }
    public void UpdataInfo(VarList list, Action action = null)
    {
        // The callback is stored even when list is null, so a null call still replaces the
        // previous callback.
        RefreshPanel = action;
        if (list == null)
        {
            return;
        }
        int index = list.GetInt32(2, 0);
        // Segments must arrive in order from 0. A duplicate or out-of-order index is dropped
        // without being counted.
        if (index == curCount)
        {
            VarList ss = new VarList();
            ss.Copy(list);
            mVarLists.Add(index, ss);
            curCount++;
        }
        else
        {
            return;
        }
        int sum = list.GetInt32(1, 0);
        // With a total of 2, segments 0 and 1 raise curCount to 2 and start the assembly.
        if (curCount == sum)
        {
            bFinish = true;
            if (fullData == null)
            {
                fullData = new VarList();
            }
            // The three header values come from segment 0 only. After that, only the items from
            // position 3 on are added from each segment.
            fullData.Copy(mVarLists[0], 0, 3);
            for (int i = 0; i < mVarLists.Count; i++)
            {
                fullData.Copy(mVarLists[i], 3, mVarLists[i].GetCount());
            }
            ToView();
        }
        else
        {
            return;
        }
    }
    protected virtual void ToView()
    {

    }
}

public class ThirdRoleMountInfo : ThirdRoleData
{
    private string activeSkin = null;
    public MountDataViewObjectItem activeMountData = new MountDataViewObjectItem();
    public ThirdRoleMountInfo() { }
    protected override void ToView()
    {

        FreshMountInfo(fullData);
    }
    private void FreshMountInfo(VarList args)
    {
        if (args != null)
        {
            // Position 7 holds a count, and the first record starts at 8. Its first item is
            // skipped, so mountId, stepLevel and rideStar come from positions 9, 10 and 11. The
            // loop stops after this one record.
            int index = 7;
            int sum = args.GetInt32(index++, 0);
            int count = args.GetCount();
            while (index < count)
            {
                MountDataViewObjectItem vo = new MountDataViewObjectItem();
                index++;
                vo.mountId = args.GetString(index++, string.Empty);
                vo.stepLevel = args.GetInt32(index++, 0);
                vo.rideStar = args.GetInt32(index++, 0);
                activeMountData = vo;
                break;
            }
        }
        if (RefreshPanel != null)
        {
            RefreshPanel();
        }
    }

}
