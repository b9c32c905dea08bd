/// <summary>Kinds of guide steps (guide template Type).</summary>
public enum GuideType
{
    StaticUIGuide = 0,
    DynamicStaticUIGuide,
    UseStick,
    Move,
    RotateCamera,
    ScaleCamera,
    ImageGuide,
}
