/*
 * Holds the TplTitle templates and answers queries over them by scanning the inherited data array:
 * grouping by Type, counting owned titles and spotting new ones. It also writes the runtime state
 * and isNew fields on each TplTitle, which the queries then read.
 */
using System.Collections.Generic;

public class TitleClientData : TemplateDict<int, TplTitle>
{
	public TitleClientData() { }

	public override void Init()
	{
		base.Init();
	}
    /// <summary>
    /// 清空所有的称号的状态
    /// </summary>
    public void ResetTitleState()
    {
        // Marks every title as not owned and clears its new flag, so GetHaveTitleCount returns 0
        // and HaveNewTitle returns false until state is set again.
        for (int i = 0; i < this.data.Length; i++)
        {
            this.data[i].state = (int)TitleState.NotHave;
            this.data[i].isNew = 0;
        }
    }
    /// <summary>
    /// 获取某一类型的称号
    /// </summary>
    public List<TplTitle> GetTitleListByType(int type)
    {
        List<TplTitle> titleList = new List<TplTitle>();
        for (int i = 0; i < this.data.Length; i++)
        {
            if (this.data[i].Type == type)
            {
                titleList.Add(this.data[i]);
            }
        }
        return titleList;
    }
    /// <summary>
    /// 获取某一类型的称号个数
    /// </summary>
    public int GetHaveTitleCount(int type)
    {
        // Owned means state is Have or Wear, so a worn title counts as owned.
        int count = 0;
        for (int i = 0; i < this.data.Length; i++)
        {
            if(this.data[i].Type == type && (this.data[i].state == (int)TitleState.Have || this.data[i].state == (int)TitleState.Wear))
            {
                count++;
            }
        }
        return count;
    }
    /// <summary>
    /// 某一类型称号里面是否有新的
    /// </summary>
    public bool HaveNewTitle(int type)
    {
        // True as soon as one title of the type has isNew equal to TitleIsNew.New; an unknown type
        // gives an empty list and false.
        List<TplTitle> titleList = GetTitleListByType(type);
        for (int i = 0; i < titleList.Count; i++)
        {
            if (titleList[i].isNew == (int)TitleIsNew.New)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// 获取称号类型的种类
    /// </summary>
    public int GetTotalType()
    {
        // Counts changes of Type in array order, so types must sit in contiguous runs to be
        // counted once: Types 1,1,2,1 give 3. Because lastType starts at 0, leading entries with
        // Type 0 are not counted.
        int typeCount = 0;
        int lastType = 0;
        for (int i = 0; i < this.data.Length; i++)
        {
            if (this.data[i].Type != lastType)
            {
                typeCount++;
                lastType = this.data[i].Type;
            }
        }
        return typeCount;
    }
}
