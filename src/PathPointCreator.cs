/*
 * Builds an ordered list of path points, in edit mode as well as play mode. CreateNewPoint spawns
 * a copy of pointObj under this transform, attaches a PathPointBehavior and appends it. Update
 * copies the object name and point count into public fields and draws red debug lines between
 * neighbouring points. OutPut logs each point's x and z as a Step element, and points remove
 * themselves through DeletePoint when destroyed.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[ExecuteInEditMode]
public class PathPointCreator : MonoBehaviour
{
    public GameObject pointObj;

    private List<PathPointBehavior> points;
    private Transform trans;
    public int PointNum;

    public string PathName = string.Empty;

    private void Start()
    {
        // trans is cached only here, and Update and CreateNewPoint read it, so both depend on
        // Start having run.
        this.trans = this.transform;
    }

    private void Update()
    {
        this.PathName = this.trans.name;
        if (this.points != null)
        {
            this.PointNum = this.points.Count;
            if (this.PointNum > 1)
            {
                for (int i = 0; i < this.PointNum; ++i)
                {
                    if (i + 1 < this.PointNum)
                    {
                        Debug.DrawLine(this.points[i].transform.position, this.points[i + 1].transform.position,
                            Color.red);
                    }
                }
            }
        }
    }

    public void CreateNewPoint()
    {
        if (GameScene.mainScene == null)
            return;
        float height = GameScene.mainScene.SampleHeight(this.trans.position, 0, true);
        GameObject prefab = this.pointObj;
        // The point is placed at world x=0, z=0, but its height is the one sampled at the
        // creator's position.
        GameObject gameObject =
            Object.Instantiate(prefab.gameObject, new Vector3(0, height, 0), Quaternion.identity) as GameObject;
        gameObject.transform.parent = this.trans;
        this.pointObj = prefab.gameObject;
        PathPointBehavior point = gameObject.AddComponent<PathPointBehavior>();
        point.Init(this);
        // The list is created only with the first point, which is why Update and OutPut check it
        // for null.
        if (this.points == null)
        {
            this.points = new List<PathPointBehavior>();
        }

        this.points.Add(point);
    }

    public void DeletePoint(PathPointBehavior point)
    {
        // Only points still in the list are destroyed, so a repeated call for the same point does
        // nothing.
        if (this.points.Contains(point))
        {
            this.points.Remove(point);
            Object.Destroy(point.Ins);
        }
    }

    public void OutPut()
    {
        if (this.points == null)
            return;
        StringBuilder stringBuilder = new StringBuilder();
        for (int index = 0; index < this.points.Count; ++index)
        {
            string str = string.Format("<Step x=\"{0}\" z=\"{1}\"/> \n", this.points[index].Pos.x,
                this.points[index].Pos.z);
            stringBuilder.Append(str);
        }

        LogSystem.Log(stringBuilder.ToString());
    }
}
