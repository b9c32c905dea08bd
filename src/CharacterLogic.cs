/*
 * Lets the player spin the camera this component sits on around a chosen character by pressing on
 * it and dragging sideways. Awake saves the camera's starting pose, SetCharacter turns the
 * character to a fixed yaw and restores that pose, and Update waits until a character is set.
 */
using UnityEngine;

public class CharacterLogic : MonoBehaviour {
    public Transform mCharacter;
    private Camera cam;
    private Vector2 pressPoint;
    private Vector2 dragPoint;
    /// <summary>
    /// Awake replaces the all-layers default with the player layer, so only a press on a player
    /// collider starts a drag.
    /// </summary>
    private int clickMask = -1;

    private Transform m_transform;
    private Vector3 initPos;
    private Quaternion initRotate;

    void Awake()
    {
        m_transform = transform;
        initPos = m_transform.localPosition;
        initRotate = m_transform.rotation;

        clickMask = GameLayer.Mask_Player;
        cam = GetComponent<Camera>();
    }

    public void SetCharacter(Transform mChar)
    {
        mCharacter = mChar;
        Vector3 temp = Vector3.zero;
        temp.x = 0;
        temp.y = 180;
        temp.z = 0;
        mCharacter.rotation = Quaternion.Euler(temp);

        m_transform.localPosition = initPos;
        m_transform.rotation = initRotate;
    }

	void Update () 
    {
        if (mCharacter == null)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, 100, clickMask))
            {
                Vector2 temp = Vector2.zero;
                temp.x = Input.mousePosition.x;
                temp.y = Input.mousePosition.y;
                pressPoint = temp;
            }
            else
            {
                pressPoint = Vector2.zero;
            }
        }

        // Vector2.zero is the no-drag marker, set when the press misses. pressPoint is not cleared
        // on release, but GetMouseButton stops the rotation once the button is up.
        if (pressPoint != Vector2.zero && Input.GetMouseButton(0))
        {
            Vector2 temp = Vector2.zero;
            temp.x = Input.mousePosition.x;
            temp.y = Input.mousePosition.y;
            dragPoint = temp;
            // The angle uses the offset from the press point, not from the last frame, so a held
            // drag keeps turning. For example, 50 pixels right at 60 frames per second turns about
            // 0.83 degrees each frame.
            float moveDis = dragPoint.x - pressPoint.x;

            m_transform.RotateAround(mCharacter.position, Vector3.up, moveDis * Time.deltaTime);
        }
        
	}

    void OnDestroy()
    {
        mCharacter = null;
        m_transform = null;
    }

}
