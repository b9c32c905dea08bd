/*
 * Extends the server partner item with eight gift ID slots and a skill dictionary keyed by string.
 */
using DataCenter;
using LevelTable;
using System.Collections.Generic;
using UnityEngine;
using Galletro.GameData;
using Galletro.CommonValue;
using Galletro.Client.Core.Util;

public class ThirdPartnerInfo : PartnerDataViewObjectServerItem
{
    public string[] gifts = new string[8];
    public Dictionary<string, int> skilllDic = new Dictionary<string, int>();
}
