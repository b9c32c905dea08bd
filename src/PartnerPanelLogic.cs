/// <summary>
/// Init stores the given PartnerPublicData first, then calls the base Init.
/// </summary>
public class PartnerPanelLogic : PartnerItemMask
{
    protected PartnerPublicData partnerPublicData;

    public void Init(PartnerPublicData partnerPublicData)
    {
        this.partnerPublicData = partnerPublicData;
        base.Init();
    }
}
