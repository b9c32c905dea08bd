/*
 * Path prefix strings for the AssetData folder, in three slash and root forms.
 */
using UnityEngine;


public class AssetDefine
{
    public static string AssetDataLoadPrefix = "Assets/AssetData/";
    public static string AssetDataPath = "/AssetData/";
    public static string AssetDataPrefix = "AssetData/";
}
