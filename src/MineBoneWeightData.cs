/*
 * Serializable holder of four bone indices paired with four weights.
 */
using System;

[Serializable]
public class MineBoneWeightData
{
    public int boneIndex0;
    public int boneIndex1;
    public int boneIndex2;
    public int boneIndex3;

    public float weight0;
    public float weight1;
    public float weight2;
    public float weight3;
}
