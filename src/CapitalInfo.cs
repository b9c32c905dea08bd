//消耗品数据
public class CapitalInfo 
{
    /// <summary>
    /// Pairs an item template with a display name and a quantity.
    /// </summary>
    public ItemInfo iteminfo;
    public string name; //物品名字
    public int count;//物品数量
}
