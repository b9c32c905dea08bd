/// <summary>
/// String-keyed table of EnchantingInfo rows; Init only runs the base initialization.
/// </summary>
public class EnchantingData : TemplateDict<string, EnchantingInfo>
{
    public EnchantingData() { }
    public override void Init()
    {
        base.Init();
    }
}
