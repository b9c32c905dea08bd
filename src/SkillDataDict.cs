/*
 * ScriptableObject asset holding a list of SkillInfo entries, starting empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillDataDict : ScriptableObject
{
	public List<SkillInfo> skills = new List<SkillInfo>();
}
