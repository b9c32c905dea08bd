/// <summary>Where the role stands in the master/apprentice system (CRoleObject.GetMasterPupilRela); from NO_MASTER on, the role can take pupils.</summary>
public enum MasterApprenticeCondition
{
    NULL = 0,
    NONE,
    CANNOTDESCRIBE,
    MAY_PUPIL,
    PUPIL,
    MAY_GRADUATION,
    NO_MASTER,
    NO_TEACHER,
    MAY_TEACHER,
    TEACHER,
}
