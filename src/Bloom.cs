/*
 * Two enums for bloom quality and screen blend mode, each valued 0 or 1.
 */
using UnityEngine;

public enum BloomQuality
{
    Cheap = 0,
    High = 1
}

public enum BloomScreenBlendMode
{
    Screen = 0,
    Add = 1
}
