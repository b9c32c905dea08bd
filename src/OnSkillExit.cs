using UnityEngine;

/// <summary>Called by ModelFrameEvent when the current skill animation ends.</summary>
public delegate void OnSkillExit(AnimationEvent evt);
