/*
 * Picks targets by touch, polled through MineUpdate. A first touch over UI is ignored. Otherwise
 * the selection UI is hidden while the player's unit is missing or moving, or a just-began touch
 * raycasts from the main camera against the Player and NPC layers. On a hit, roles and monsters
 * near the hit object are gathered and passed to OnSelectPlayer, which shows them in the player's
 * selection panel.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectPlayerBehavior
{
  /// <summary>
  /// -1 marks the layer mask as not yet built; SelectPlayer fills it on first use.
  /// </summary>
  private static int mask = -1;
  private static Ray touchRay;
  private static RaycastHit touchHit;

  public static void MineUpdate()
  {
    Touch();
  }

  private static void Touch()
  {
    if (Input.touchCount == 0)
    {
      return;
    }

    bool FingerId = false;
    if (Input.touchCount > 0)
    {
      // Only the first touch is tested; if it is over a UI element, no selection or cancel happens
      // this frame.
      if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
      {
        FingerId = true;
      }
    }

    if (!FingerId)
    {
      if (ObjectManager.mRole == null || ObjectManager.mRole.mDynamicUnit == null ||
          ObjectManager.mRole.mDynamicUnit.moving)
      {
        CanelPlayer();
        return;
      }

      if (Input.GetTouch(0).phase == TouchPhase.Began)
      {
        SelectPlayer(Input.GetTouch(0).position, OnSelectPlayer);
      }
    }
  }

  public static CGameObject[] SelectPlayer(Vector3 screenPos, Action<CGameObject[]> callback)
  {
    if (mask < 0)
    {
      mask = GameLayer.GetCombineMask("Player", "NPC");
    }

    Transform transform = null;
    touchRay = Camera.main.ScreenPointToRay(screenPos);
    if (Physics.Raycast(touchRay, out touchHit, float.PositiveInfinity, mask))
    {
      transform = touchHit.transform;
    }

    if (transform != null)
    {
      var pos = transform.position;
      // The search centres on the hit object's position, not the hit point, with a radius of 4.5
      // units.
      var objs = ObjectManager.FindObjectsByPos(pos, 4.5f, CGameObjectType.Role | CGameObjectType.Monster);
      if (objs == null)
        return null;
      if (callback != null) callback(objs);
      return objs;
    }

    return null;
  }

  public static void CanelPlayer()
  {
    PlayerMainPanel playerMainPanel = null;
    if (ObjectManager.mRole != null)
    {
      playerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
    }

    if (playerMainPanel != null)
      playerMainPanel.HideSelectUI();
  }

  private static void OnSelectPlayer(CGameObject[] objs)
  {
    if (objs == null || objs.Length == 0)
      return;
    PlayerMainPanel playerMainPanel = ObjectManager.mRole.mPlayerMainPanel;
    if (playerMainPanel != null)
      playerMainPanel.ShowSelectUI(objs);
  }
}
