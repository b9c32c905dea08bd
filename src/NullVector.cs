/*
 * Shared sentinel Vector3 that the finders compare against to mean no target.
 */
using MathCore.Vector;
using UnityEngine;


public class NullVector
{
    public static Vector3 NULL_VECTOR3 = (new Vector3(-99999, -99999, -99999));
}
