/*
 * Enum naming where configuration loads from: Local is 0, Web follows as 1.
 */
using Ionic.Zlib;
using Galletro.Security;
using UnityEngine;
using Galletro.Common;

public enum ConfigLoadFrom {
    Local = 0,
    Web

}
