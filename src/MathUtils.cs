using UnityEngine;

/// <summary>Ground-plane (x, z) maths and bit unpacking used by movement and messages.</summary>
public static class MathUtils
{
    public static float Distance2D(Vector3 a, Vector3 b)
    {
        return Mathf.Sqrt(SqrMagnitude2D(a.x, a.z, b.x, b.z));
    }

    public static float Distance2D(float ax, float az, float bx, float bz)
    {
        return Mathf.Sqrt(SqrMagnitude2D(ax, az, bx, bz));
    }

    public static bool Distance2DLessEqual(Vector3 a, Vector3 b, float distance)
    {
        return SqrMagnitude2D(a.x, a.z, b.x, b.z) <= distance * distance;
    }

    public static bool Distance2DLessEqual(float ax, float az, float bx, float bz, float distance)
    {
        return SqrMagnitude2D(ax, az, bx, bz) <= distance * distance;
    }

    public static float SqrMagnitude2D(float ax, float az, float bx, float bz)
    {
        float dx = ax - bx;
        float dz = az - bz;
        return dx * dx + dz * dz;
    }

    /// <summary>An angle in degrees (a transform's yaw) as radians, the unit the server uses.</summary>
    public static float DegToRad(float degrees)
    {
        return degrees * Mathf.Deg2Rad;
    }

    public static bool FloatEquals(float a, float b, float epsilon = 0.0001f)
    {
        return Mathf.Abs(a - b) < epsilon;
    }

    /// <summary>Unit direction on the ground plane from start to end.</summary>
    public static Vector3 ComputerDirection(Vector3 end, Vector3 start)
    {
        Vector3 dir = end - start;
        dir.y = 0f;
        return dir.normalized;
    }

    /// <summary>Splits a packed int into its two shorts, high half first.</summary>
    public static void SplitShort(uint value, ref short high, ref short low)
    {
        high = (short)(value >> 16);
        low = (short)(value & 0xFFFF);
    }

    /// <summary>Splits a packed int into its four bytes, highest first.</summary>
    public static void SplitByte(uint value, ref sbyte b1, ref sbyte b2, ref sbyte b3, ref sbyte b4)
    {
        b1 = (sbyte)(value >> 24);
        b2 = (sbyte)((value >> 16) & 0xFF);
        b3 = (sbyte)((value >> 8) & 0xFF);
        b4 = (sbyte)(value & 0xFF);
    }
}
