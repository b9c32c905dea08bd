/// <summary>
/// Sub-ids of the border server message (CMsgHeader.CLIENT_MSG_BORDER).
/// </summary>
public enum Border_MSG
{
    None = 0,
    ActivateBorderActive = 1,
    SyncAltarNationState = 2,
    ChangeAltarNationState = 3,
    AltarSaveProgress = 4,
    NotNationAltarMap = 5,
    GetBarrack = 6,
    GoOnAttackTower = 7,
    GoOnAttackTowerState = 8,
    GoOnAttackTowerDestoryed = 9,
    InformCamperBattle = 10,
    LiveDesCriminalInfo = 11,
    PrisonerState = 12,
}
