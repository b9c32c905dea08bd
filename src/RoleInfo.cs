/// <summary>
/// Holds plain role data: a job enum with three values, a role stats record, and Convert, which
/// maps a job number to RoleJob and falls back to xiayin for any unknown value, so 0 or 7 both give
/// xiayin.
/// </summary>
public enum RoleJob
{
    xiayin = 1,     //侠隐
    pojun = 2,      //破军
    qisha = 3,      //戚杀
}

public class RoleInfo
{
    public int job = 0;
    public int level = 0;
    public int power = 0;
    public string name = "";
    public int nation = 0;//种族
    public string guildName;//战盟名字
    public int vip = 0;
    public long HP = 0;
    public long maxHP = 0;
    public long EXP = 0;
    public long upLevelEXP = 0;
    public int STR = 0;
    public int INT = 0;
    public int AGL = 0;
    public int STA = 0;
    public int minATK = 0;
    public int maxATK = 0;
    public int DEF = 0;
    public int HIT = 0;
    public int DODGE = 0;
    public int CRIT = 0;
    public int CRITR = 0;
    public string mstrPlayerSign = "";
    
    public static RoleJob Convert(int job)
    {
        switch (job)
        {
            case 1:
                return RoleJob.xiayin;
            case 2:
                return RoleJob.pojun;
            case 3:
                return RoleJob.qisha;
            default:
                return RoleJob.xiayin;
        }
    }
}
