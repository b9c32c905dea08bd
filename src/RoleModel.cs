/*
 * Plain data holder for the model, weapon, cloth, effect and mark ids used to display a role.
 */
using UnityEngine;

public class RoleModel
{
    public string modelId = "";
    public string weapenModel = "";
    public string clothModel = "";
    public string weapenEff = "";
    public string clothEff = "";
    public string markId = "";
    public string markerSkinId = "";
    public string name;
    public string path = "";
    public int gender = 0;
    public int StrenSuitPkg = 0;
    public bool needAssemble = true;

}
