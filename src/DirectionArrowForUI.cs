/*
 * Points a screen-space arrow from the player toward either a tracked Transform or a fixed world
 * point. The constructor and the Target setter select Transform tracking, the TargetPoint setter
 * selects point tracking, and FinishTrack ends tracking and hides or destroys the arrow.
 * CaculateDirection is meant to be called repeatedly. It hides the arrow within the near distance;
 * otherwise it projects the flat world offset into the world camera's view space and sets the
 * arrow's z angle to match.
 */
using System;
using UnityEngine;



/// <summary>
/// ui方向提示箭头
/// </summary>
public class DirectionArrowForUI
{
    Transform target;			//指示目标
    Vector3 targetPoint = Vector3.zero; //指示目标位置点
    Transform player;  //主角
    public Transform arrow;	//箭头
    GameObject arrowObject;

    Camera worldCamera;

    float maxArrowFarDistance = 200;	//最大指示距离
    float minArrowNearDistance = 5;   //最小指示距离
    float ptValue;
    /// <summary>
    /// Picks which target CaculateDirection reads; -1 makes it return at once.
    /// </summary>
    int trackFlag = -1;  // 1 Transform, 2 Vector3, -1 invalid

    public DirectionArrowForUI( Camera uiCamera, Camera worldCamera, Transform target, Transform player, Transform arrow )
    {
        this.worldCamera = worldCamera;
        this.target = target;
        this.player = player;
        this.arrow = arrow;
        this.arrowObject = arrow.gameObject;

        trackFlag = 1;
    }

    ~DirectionArrowForUI()
    {
        target = null;
        player = null;
        arrow = null;
        arrowObject = null;
        worldCamera = null;
    }

    public Transform Target
    {
        get
        {
            return this.target;
        }
        set
        {
            // Null or unchanged values are ignored, so assigning null cannot switch off Transform
            // tracking.
            if (value != null && value != this.target)
            {
                trackFlag = 1;
                this.target = value;
            }
        }
    }

    public Vector3 TargetPoint
    {
        get
        {
            return this.targetPoint;
        }
        set
        {
            // Unlike Target, this always switches to point mode, even for a point equal to the old
            // one.
            trackFlag = 2;
            this.targetPoint = value;
        }
    }

    public void FinishTrack(bool bDestory)
    {
        trackFlag = -1;

        worldCamera = null;
        target = null;
        player = null;
        if (bDestory)
        {
            if (arrow != null && arrow.gameObject != null)
            {
                DestroyUtils.GameDestory(arrow.gameObject, false);
            }
        }
        else
        {
            if (arrow != null && arrow.gameObject != null)
            {
                arrow.gameObject.SetActive(false);
            }
        }
    }

    Vector3 direction;
    public void CaculateDirection()
    {
        if (player == null)
        {
            FinishTrack(false);
            return;
        }

        if (trackFlag == -1)
        {
            return;
        }

        if (trackFlag == 1)
        {
            ptValue = MathUtils.Distance2D(player.position, target.position);
        }
        else
        {
            ptValue = MathUtils.Distance2D(player.position, targetPoint);
        }
        // Below 5 units the arrow is hidden and its angle is left as it was.
        if (ptValue < minArrowNearDistance)
        {
            if (arrowObject.activeSelf)
            {
                arrowObject.SetActive(false);
            }
            return;
        }
        else
        {
            if (arrowObject != null && !arrowObject.activeSelf)
            {
                arrowObject.SetActive(true);
            }
        }

        if (trackFlag == 1)
        {
            direction = target.position - player.position;
            direction.y = 0;
            // The Vector3 converts to a Vector4 with w 0, so the view matrix applies only its
            // rotation; dropping z afterwards leaves the on-screen direction of the ground offset.
            direction = worldCamera.worldToCameraMatrix * direction;
        }
        else
        {
            direction = targetPoint - player.position;
            direction.y = 0;
            direction = worldCamera.worldToCameraMatrix * direction;
        }
        direction.z = 0;
        direction.Normalize();

        float angle = 0;
        // 57.29578 converts radians to degrees. Example: direction (1,0) gives x/y = +infinity,
        // atan 90, angle -90, and the z rotation below becomes 0; direction (0,-1) takes the x >=
        // 0 branch with atan(-0) = 0, so angle is 180.
        if (direction.y >= 0)
        {
            angle = -57.29578f * Mathf.Atan(direction.x / direction.y);
        }
        else
        {
            if (direction.x >= 0)
            {
                angle = 180 - 57.29578f * Mathf.Atan(direction.x / direction.y);
            }
            else
            {
                angle = -57.29578f * Mathf.Atan(direction.x / direction.y) - 180;
            }
        }
        Vector3 e = arrow.localEulerAngles;
        // The +90 shifts the angle so that a rightward screen direction maps to 0 degrees, as in
        // the example above.
        e.z = angle + 90;
        arrow.localEulerAngles = e;
        // ptValue ends as the distance scaled into 0 to 1 by the 200 unit maximum; for example, 50
        // units gives 0.25.
        ptValue = ptValue / maxArrowFarDistance;
        if (ptValue > 1.0f)
        {
            ptValue = 1;
        }
    }
}
