/*
 * Asset that holds a named group of part infos, passed as a unit to ChangeSkinMesh.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkinMeshInfoSet : ScriptableObject
{
    public string setName;
    public List<SkinMeshInfo> infos = new List<SkinMeshInfo>();
}
