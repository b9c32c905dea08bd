/*
 * Declares panel-tab, challenge-status and character-tab enums, all numbered from zero.
 */
using UnityEngine;

public enum CampPanelTab
{
    Official,
    History,
    CampTask
}

public enum ChallengeStatus
{
    CHALLENGE_STATUS_NONE = 0,
    CHALLENGE_STATUS_DOING = 1, // doing
    /// <summary>
    /// Takes 2, and DONE takes 3, implicitly.
    /// </summary>
    CHALLENGE_STATUS_FAILURE, // over
    CHALLENGE_STATUS_DONE,    // finish over
}

public enum CharacterTab
{
    PropertyTab,
    BagTab,
    RankTab
}
