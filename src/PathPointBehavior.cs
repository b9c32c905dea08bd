/*
 * Marker on a spawned path point: once Init links it to its creator, each frame it moves its own
 * object's y onto the scene's sampled height, and when it is destroyed it asks the creator to drop
 * it.
 */
using UnityEngine;

public class PathPointBehavior : MonoBehaviour
{
  private PathPointCreator creator;

  private GameObject ins;

  public Vector3 Pos
  {
    get
    {
      return this.transform.position;
    }
  }

  public GameObject Ins
  {
    get
    {
      return this.ins;
    }
  }

  private void Update()
  {
    if (this.creator != null && GameScene.mainScene != null)
    {
      Vector3 position = this.ins.transform.position;
      position.y = GameScene.mainScene.SampleHeight(this.ins.transform.position, 0, true);
      this.ins.transform.position = position;
    }
  }

  private void OnDestroy()
  {
    if (!(this.creator != null))
      return;
    this.creator.DeletePoint(this);
  }

  public void Init(PathPointCreator creator)
  {
    this.creator = creator;
    this.ins = this.gameObject;
  }
}
