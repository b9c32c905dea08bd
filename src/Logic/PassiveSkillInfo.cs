/*
 * Client-side record of one passive skill's level against its template. Level 0 means locked, and
 * reaching the template maxLv means maxed.
 */
namespace Logic
{
    /// <summary>
    /// 客户端数据
    /// </summary>
    public class PassiveSkillInfo
    {
        public PassiveSkill passiveSkill;
        public int historyMaxLv;
        public int level;
        public int prevLv;
        public int source;

        public void Init()
        {
            level = 0;
        }

        public bool UnLock
        {
            get { return level > 0; }
        }

        public string GetPassiveSkillUpId()
        {
            // The level is padded to three digits, so level 5 yields the id plus "005".
            return passiveSkill.id + level.ToString("000");
        }

        public bool Max
        {
            get { return level >= passiveSkill.maxLv; }
        }
    }
}
