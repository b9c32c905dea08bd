using UnityEngine;

public class EffectRainsplashBox : MonoBehaviour
{
    MeshFilter mf;
    EffectRainsplashManager manager;

    void Start()
    {
        // I assume there's no rotation control over Box Environment.
        transform.localRotation = Quaternion.identity;

        // Needs a parent holding the manager, or the mesh request below throws.
        manager = transform.parent.GetComponent<EffectRainsplashManager>();

        mf = GetComponent<MeshFilter>();

        // Pre-generated particle mesh will be used.
        mf.sharedMesh = manager.GetPreGennedMesh();

        // Stays off until a renderer on this object enters a camera view.
        enabled = false;
    }

    void OnBecameVisible()
    {
        // When Box Environment is visible by player
        enabled = true;
    }

    void OnBecameInvisible()
    {
        // when box environment is not visible
        enabled = false;
    }

    void OnDrawGizmos()
    {
        if (transform.parent)
        {
            // Looked up on every draw so the gizmo shows before Start has run.
            manager = transform.parent.GetComponent<EffectRainsplashManager>();
            Gizmos.color = new Color(0.5f, 0.5f, 0.65f, 0.5f);

            // The box sits on its base; with height 15 the centre is 7.5 up.
            if (manager)
                // Draw cube wire for the box environment in Scene View.
                Gizmos.DrawWireCube(
                transform.position + transform.up * manager.areaHeight * 0.5f,
                new Vector3(manager.areaSize, manager.areaHeight, manager.areaSize));
        }
    }
}
