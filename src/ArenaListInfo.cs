/// <summary>
/// 竞技场的基础数据
/// </summary>
public class ArenaListInfo
{
    public string ID;
    public string mName;
    public int mLevel;
    public int mJob;
    public int mGender;

    /// <summary>
    /// The e fields repeat the name, level, job and gender set of the m fields for a second role.
    /// </summary>
    public string eName;
    public int eLevel;
    public int eJob;
    public int eGender;
    public int sayGoodCount;//当前敌方被点赞数
    public RoleModel eRoleModel;
}
