using UnityEngine;

/// <summary>A prompt shown on the screen for a while (see APromptObject).</summary>
public interface IPromptObject
{
    void Set(object strObj, Vector3 v1, Vector3 v2, int flag = 0);
    bool Remove();
}
