using UnityEngine;

/// <summary>The qinggong table asset (ResourceDefine.QinggongPath): every job's qinggong stages.</summary>
public class QinggongInfoDist : ScriptableObject
{
    public QinggongInfo[] qinggongInfos = new QinggongInfo[0];
}
