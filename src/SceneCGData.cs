/*
 * Table of SceneCG rows keyed by int; Init only calls the base.
 */
using System.Xml.Serialization;

public class SceneCGData : TemplateDict<int, SceneCG>
{
    public SceneCGData()
        : base()
    {
    }

    public override void Init()
    {
        base.Init();
    }
}
