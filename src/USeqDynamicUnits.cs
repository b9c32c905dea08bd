using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on a cutscene (sequencer) prefab and lists the actors that are put in at play time: the
/// player's own model, NPCs, escorts, monsters, per-job props, and children that are moved under
/// other nodes of the prefab.
/// </summary>
public class USeqDynamicUnits : MonoBehaviour
{
    public enum CGUnitType
    {
        MainRole,
        Npc,
        Escort,
        StaticNpc,
        Master,
        Apprentice,
        Monster,
    }

    /// <summary>One actor of the cutscene.</summary>
    [Serializable]
    public class USeqDynamicUnit
    {
        public CGUnitType unitType;
        public string unitName = string.Empty;
        public string modelPath = string.Empty;
        public Vector3 unitPos;
        public Vector3 unitEulerAngles;
        public Vector3 unitScale = Vector3.one;
        /// <summary>Animator controllers by job (index job - 1).</summary>
        public string[] animationControlMale = new string[0];
        public string[] animationControlFemale = new string[0];
        public bool needHeadName;
        public Vector3 headNamePoint;
    }

    /// <summary>A per-job model put at <see cref="path"/> ("A/B/C": under node A/B, named C).</summary>
    [Serializable]
    public class USeqChildUnit
    {
        public string path = string.Empty;
        public string[] childMale = new string[0];
        public Vector3 childPos;
    }

    public List<USeqDynamicUnit> mDynamicUnitList = new List<USeqDynamicUnit>();
    public List<USeqChildUnit> childMObjs = new List<USeqChildUnit>();
    /// <summary>Paths of existing children to move under the node their path names.</summary>
    public List<string> childObjs = new List<string>();
    public Camera mCamera;
}
