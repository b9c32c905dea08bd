using UnityEngine;

public class LightFollowCamera : MonoBehaviour
{
    private Transform cameraTrans;
    private Transform lightTrans;
    void Awake()
    {
        // Follows the main camera's parent, so at Awake a MainCamera-tagged camera with a parent
        // must exist.
        cameraTrans = Camera.main.transform.parent;
        lightTrans = transform;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        lightTrans.position = cameraTrans.position;
        lightTrans.rotation = cameraTrans.rotation;
    }
}
