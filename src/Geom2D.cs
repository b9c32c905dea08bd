/*
 * Plain value types for 2D shapes: a rectangle with a position, a unit direction vector, width and
 * height, and a circle with a position and radius.
 */
using UnityEngine;

public struct Rectangle2D
{
  public Vector2 pos;
  public Vector2 orient;
  public float width;
  public float height;

  public Rectangle2D(Vector2 o, float fOrientAngle, float w, float h)
  {
    pos = o;
    Vector2 vO = Vector2.zero;
    // The angle is in radians from +y toward +x: 0 gives (0,1) and π/2 gives (1,0).
    vO.x = Mathf.Sin(fOrientAngle);
    vO.y = Mathf.Cos(fOrientAngle);
    orient = vO;
    width = w;
    height = h;
    orient.Normalize();
  }

  public Rectangle2D(Vector2 o, Vector2 dir, float w, float h)
  {
    pos = o;
    orient = dir;
    width = w;
    height = h;
    orient.Normalize();
  }
}

public struct Cricle2D
{
  public Vector2 pos;
  public float radius;

  public Cricle2D(Vector2 o, float r)
  {
    pos = o;
    radius = r;
  }

  public Cricle2D(Cricle2D c)
  {
    pos = c.pos;
    radius = c.radius;
  }
}
