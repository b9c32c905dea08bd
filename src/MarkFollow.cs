/*
 * Makes this object trail a target given through Reset. In each physics step where it is farther
 * than maxDis, MoveFlow moves it to an offset from the target and turns it toward a point ahead
 * along the target's heading, each through its own smoothing follower. Reset creates the followers
 * and seeds the heading state, so nothing moves until it gets a non-null target.
 */
using UnityEngine;

public class MarkFollow : MonoBehaviour
{
	[Tooltip("跟随距离")]
	public float maxDis = 0.8f;

	private class SmoothFollowerObj
	{
		private Vector3 targetPosition;
		private Vector3 position;
		private Vector3 velocity;
		private float smoothingTime;
		private float prediction;

		public SmoothFollowerObj(float smoothingTime)
		{
			targetPosition = Vector3.zero;
			position = Vector3.zero;
			velocity = Vector3.zero;
			this.smoothingTime = smoothingTime;
			prediction = 1.0f;
		}

		public SmoothFollowerObj(float smoothingTime, float prediction)
		{
			targetPosition = Vector3.zero;
			position = Vector3.zero;
			velocity = Vector3.zero;
			this.smoothingTime = smoothingTime;
			this.prediction = prediction;
		}

		/// <summary>
		/// Blends velocity toward the gap between position and a predicted target, which is the
		/// target plus its per-second change times prediction, using the factor min(1,
		/// deltaTime/smoothingTime). For example, smoothingTime 0.2 with deltaTime 0.02 keeps 90%
		/// of the old velocity and adds 10% of the gap. deltaTime must be nonzero because it
		/// divides the change.
		/// </summary>
		public Vector3 Update(Vector3 targetPositionNew, float deltaTime)
		{
			Vector3 targetPositionDelta = (targetPositionNew - targetPosition) / deltaTime;
			targetPosition = targetPositionNew;

			float accelerationFactor = Mathf.Min(1.0f, deltaTime / smoothingTime);

			velocity = velocity * (1.0f - accelerationFactor) + ((targetPosition + targetPositionDelta * prediction) - position) * accelerationFactor;
			position += velocity * Time.deltaTime;
			return position;
		}

		/// <summary>
		/// With reset set, snaps to the new target with zero velocity and never divides by
		/// deltaTime, which is why Reset can pass 0.
		/// </summary>
		public Vector3 Update(Vector3 targetPositionNew, float deltaTime, bool reset)
		{
			if(reset)
			{
				targetPosition = targetPositionNew;
				position = targetPositionNew;
				velocity = Vector3.zero;
				return position;
			}
			return Update(targetPositionNew, deltaTime);
		}

		public Vector3 GetPosition() { return position; }
		public Vector3 GetVelocity() { return velocity; }
	}

	Transform player;
	SmoothFollowerObj posFollow;
	SmoothFollowerObj lookFollow;
	private float smoothingTimeForPosFollow = 0.2f;
	private float predictionForPosFollow = 0.7f;
	private float smoothingTimeForLookFollow = 0.1f;
	private float predictionForLookFollow = 0.0f;
    public Vector3 positionVector;
    public Vector3 lookVector;
    private Vector3 lastVelocityDir;
    private Vector3 lastPos;

	void FixedUpdate () 
	{
        if (this.player == null)
        {
            return;
        }
		float nowDis = Vector3.Distance(this.transform.position, this.player.position);
		if (nowDis > this.maxDis)
		{
			this.MoveFlow();
		}

		//始终看向目标
		transform.LookAt(player.position, Vector3.up);
	}

    public void Reset(Transform target)
    {
        this.player = target;
        if (this.player == null)
        {
            return;
        }
        // Followers are created only on the first call with a target; later calls just snap their
        // state.
        if (posFollow == null)
        {
            posFollow = new SmoothFollowerObj(smoothingTimeForPosFollow, predictionForPosFollow);
        }
        if(lookFollow == null)
        {
            lookFollow = new SmoothFollowerObj(smoothingTimeForLookFollow, predictionForLookFollow);
        }

        posFollow.Update(transform.position, 0f, true);
        lookFollow.Update(player.transform.position, 0, true);

        positionVector = new Vector3(0, 0.5f, 1.7f);
        lookVector = new Vector3(0, 0, 1.5f);
        lastVelocityDir = player.transform.forward;
        lastPos = player.transform.position;
    }

    private void MoveFlow()
    {
        // The heading gathers five times the player's movement since the last step plus a small
        // forward bias, then is renormalized, so it turns gradually toward where the player is
        // moving.
        lastVelocityDir += (player.transform.position - lastPos) * 5;
        lastPos = player.transform.position;
        lastVelocityDir += player.transform.forward * Time.deltaTime;
        lastVelocityDir = lastVelocityDir.normalized;

        Vector3 targetDir = transform.position - player.transform.position;

        Vector3 targetDirTemp = targetDir;
        Vector3 up = player.transform.up;
        // OrthoNormalize normalizes up in place and makes targetDirTemp a unit vector
        // perpendicular to it. Any offset longer than one unit is replaced, so an offset of
        // (0,1,2) becomes (0,0,1).
        Vector3.OrthoNormalize(ref up, ref targetDirTemp);
        if (targetDir.sqrMagnitude > targetDirTemp.sqrMagnitude)
        {
            targetDir = targetDirTemp;
        }

        {
            // The goal is 1.7 units along that direction and 0.5 along up from the player, and the
            // prediction of 0.7 makes it lead a moving player.
            transform.position = posFollow.Update(
                player.transform.position + targetDir * Mathf.Abs(positionVector.z) + up * positionVector.y,
                Time.fixedDeltaTime);
        }

        {
            Vector3 lookDir = lastVelocityDir;
            Vector3 lookPos = lookFollow.Update(
                player.transform.position + lookDir * lookVector.z - up * lookVector.y,
                Time.fixedDeltaTime);
            
            // Turns the current forward onto the direction to the smoothed look point, which sits
            // 1.5 units ahead of the player along the heading.
            this.transform.rotation = Quaternion.FromToRotation(this.transform.forward,
                (lookPos - this.transform.position))* this.transform.rotation;
        }
    }
}
