/*
 * Static 2D overlap tests for hit detection: a circle against a sector on the XZ plane, against an
 * oriented rectangle and against another circle, plus point tests. The rectangle test chains a
 * cheap bounding-circle reject, a check of the circle centre against the rectangle, and a
 * nearest-distance check against each of the four edges through GetNearestDistance.
 */
using UnityEngine;

public class ShapeCollision
{
    const float EPSILON = 0.00001f;
    const float MY_PI = 3.141592654F;

    public ShapeCollision()
    {
    }


    public static bool CheckCricleInSector(Vector3 sPos,Vector3 SectorPos, Vector3 forward, Vector3 circlePos, float circleRadius, HitRangeCylinder hitRangeCylinder)
    {
        float distace = MathUtils.Distance2D(SectorPos.x, SectorPos.z, circlePos.x, circlePos.z);

        // Rejects circles wholly outside the ring between the minimum and maximum radius, each
        // bound widened by the circle's radius.
        if (distace > hitRangeCylinder.iMaxRadius + circleRadius || distace < hitRangeCylinder.iMinRadius - circleRadius)
        {
            return false;
        }
        float angle = hitRangeCylinder.iAngle * 0.5f;

        Vector3 proVec = circlePos - sPos;
        proVec.y = 0;
        forward.y = 0;

        // Unsigned angle in degrees between facing and target on the ground plane, compared with
        // half the sector angle.
        float a = Vector3.Angle(forward, proVec);

        if (a > angle)
        {
            if (circleRadius == 0f)
            {
                return false;
            }

            float round = a - angle;
            // Converts the overshoot past the sector edge to radians and takes the circle centre's
            // perpendicular distance to the edge ray; e.g. half angle 30, a = 40, distance 5 gives
            // sin(10°)·5 ≈ 0.87, so a radius of 1 still hits. At 90° or more the full distance is
            // used.
            float result = round >= 90f ? distace : Mathf.Sin(round / 57.2957795f) * distace;
            if (result > circleRadius)
            {
                return false;
            }
        }

        return true;
    }

    public static bool CheckCricleInRectangle(Cricle2D targetShape, Rectangle2D rangeShape)
    {
        // Bounding-circle radius from half the summed sides; the int cast truncates it, e.g. 2.5
        // becomes 2.
        float r = (rangeShape.height + rangeShape.width) * 0.5f;
        if (!CheckCricleInCricle(targetShape, new Cricle2D(rangeShape.pos, (int)r)))
        {
            return false;
        }
        //检查点ob是否落在矩形框A内
        if (CheckPointInRectangle(targetShape.pos, rangeShape))
        {
            return true;
        }

        float halfWidth = rangeShape.width * 0.5f;
        float halfHeight = rangeShape.height * 0.5f;
        Vector2 orientW = new Vector2(-rangeShape.orient.y, rangeShape.orient.x);
        //求矩形的顶点
        Vector2 H = rangeShape.orient * halfHeight;
        Vector2 W = orientW * halfWidth;
        Vector2 pt1 = rangeShape.pos - H - W;
        Vector2 pt2 = rangeShape.pos + H - W;
        Vector2 pt3 = rangeShape.pos + H + W;
        Vector2 pt4 = rangeShape.pos - H + W;
        float dist = 0f;

        GetNearestDistance(pt1, pt2, targetShape.pos, out dist);
        if (dist < targetShape.radius)
        {
            return true;
        }
        GetNearestDistance(pt2, pt3, targetShape.pos, out dist);
        if (dist < targetShape.radius)
        {
            return true;
        }
        GetNearestDistance(pt3, pt4, targetShape.pos, out dist);
        if (dist < targetShape.radius)
        {
            return true;
        }
        GetNearestDistance(pt4, pt1, targetShape.pos, out dist);
        if (dist < targetShape.radius)
        {
            return true;
        }

        return false;
    }


    public static bool CheckPointInRectangle(Vector2 pt, Rectangle2D rangeShape)
    {
        Vector2 u = pt - rangeShape.pos;
        // The projections give lengths only when orient is unit length; points exactly on an edge
        // count as inside.
        float prjh = Vector2.Dot(u, rangeShape.orient);
        if (Mathf.Abs(prjh) > rangeShape.height * 0.5f)
        {
            return false;
        }
        Vector2 orientW = new Vector2(-rangeShape.orient.y, rangeShape.orient.x);
        float prjw = Vector2.Dot(u, orientW);
        if (Mathf.Abs(prjw) > rangeShape.width * 0.5f)
        {
            return false;
        }
        return true;
    }

    public static bool CheckPointInCricle(Vector2 pt, Cricle2D rangeShape)
    {
        return (pt - rangeShape.pos).magnitude < rangeShape.radius;
    }

    public static int GetNearestDistance(Vector2 ptA, Vector2 ptB, Vector2 pt, out float dist)
    {

        Vector2 AtoPtV = ptA - pt;
        Vector2 BtoPtV = ptB - pt;
        // l0 is |AP|, l is |BP| and l1 is |AB|. Returns 0 when P is on an endpoint, -2 when A is
        // nearest, -1 when B is nearest and 1 otherwise.
        Vector2 AtoBV = ptB - ptA;
        float l = BtoPtV.magnitude;
        if (l <= EPSILON)//点B和点P重合
        {
            dist = 0f;
            return 0;
        }
        float l0 = AtoPtV.magnitude;
        if (l0 <= EPSILON)//点A和点P重合
        {
            dist = 0f;
            return 0;
        }
        float l1 = AtoBV.magnitude;
        if (l1 <= EPSILON)//此条线段并不是AB而极有可能是BP
        {
            dist = l;
            return 1;
        }
        else if (l * l >= l0 * l0 + l1 * l1)//P到其中一边的垂线
        {
            dist = l0;
            return -2;
        }
        else if (l0 * l0 >= l * l + l1 * l1)//P到其中一边的垂线
        {
            dist = l;
            return -1;
        }
        else//求P到线段最近距离
        {
            // Heron's formula gives the triangle's area, and twice the area over |AB| is the
            // height from P; e.g. A(0,0), B(4,0), P(2,3) gives area 6 and distance 3.
            float p = (l + l0 + l1) * 0.5f;
            float s = Mathf.Sqrt(p * (p - l) * (p - l0) * (p - l1));
            dist = 2 * s / l1;
            return 1;
        }
    }

    public static bool CheckCricleInCricle(Cricle2D targetShape, Cricle2D rangeShape)
    {
        if (CheckPointToPointLessDist(targetShape.pos, rangeShape.pos, targetShape.radius + rangeShape.radius))
        {
            return true;
        }
        return false;
    }


    public static bool CheckPointToPointLessDist(Vector2 pt1, Vector2 pt2, float distance)
    {
        Vector2 vec = pt1 - pt2;
        // Compares squared lengths to avoid a square root; touching circles count as overlapping.
        return (distance * distance >= vec.x * vec.x + vec.y * vec.y);
    }



}
