/*
 * Table of BuildLevelConfig rows keyed by equipment level, with a check comparing a box level
 * against the row's threshold for a quality.
 */
using System.Xml.Serialization;

public class BuildStrLevelConfigData : TemplateDict<int, BuildLevelConfig>
{
    public override void Init ()
    {
        base.Init ();
    }

    /// <summary>
    /// True only when a row exists for equipLv and boxLv is below the threshold. With Blue at 20
    /// and quality 2, boxLv 15 gives true and boxLv 20 gives false. Quality outside 1 to 4 leaves
    /// the threshold at 0, so any box level of 0 or more gives false.
    /// </summary>
    public bool CanStrenEquip(int equipLv, int quality, int boxLv, ref string desc)
    {
        BuildLevelConfig conf = GetTemplate(equipLv);
        if (conf!= null)
        {
            int reqLv = 0;
            switch(quality)
            {
            case 1: reqLv = conf.Green; break;
            case 2: reqLv = conf.Blue; break;
            case 3: reqLv = conf.Purple; break;
            case 4: reqLv = conf.Orange; break;
            }
            if(boxLv >= reqLv)
            {
                return false;
            }
            return true;
        }
        
        return false;
    }
}
