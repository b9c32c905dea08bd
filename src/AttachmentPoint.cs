using UnityEngine;

/// <summary>
/// A named mount point on a model (hand, shoulders, feet, body...). Equipment models are attached
/// as its child object; effects are parented to it without being owned.
/// </summary>
public class AttachmentPoint : MonoBehaviour
{
    /// <summary>Where on the model the point sits; effect tables store these as numbers (0 = none).</summary>
    public enum Slot
    {
        None = 0,
        RightHand,
        Shoulders,
        LeftShoulders,
        RightShoulders,
        Foot,
        SelfBody,
        FBX,
        FBXBody,
        DummyPoint,
    }

    public Slot slot;

    /// <summary>The object attached with <see cref="Attach"/> (weapon, wing...).</summary>
    public GameObject mChild;

    /// <summary>Puts <paramref name="child"/> on this point, replacing the one attached before.</summary>
    public void Attach(GameObject child)
    {
        if (child == null)
            return;
        if (mChild != null && mChild != child)
            Destroy(mChild);
        mChild = child;
        Place(child);
    }

    /// <summary>Parents an effect to this point at its origin.</summary>
    public void AttachEffect(GameObject effect)
    {
        if (effect != null)
            Place(effect);
    }

    void Place(GameObject go)
    {
        Transform t = go.transform;
        t.SetParent(transform, false);
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
    }
}
