 /*
  * Widens the mesh bounds at start to a 100000-unit cube around its origin, so frustum culling
  * keeps drawing it.
  */
 using UnityEngine;

public class DontCullWithFrustum : MonoBehaviour 
{
	MeshFilter mf;
	// Use this for initialization
	void Start () {

		mf = this.GetComponent<MeshFilter>();
		Vector3 boundsSize = Vector3.zero;
		boundsSize.x = 100000;
		boundsSize.y = 100000;
		boundsSize.z = 100000;

		mf.mesh.bounds = new Bounds(Vector3.zero, boundsSize);
	}
}
