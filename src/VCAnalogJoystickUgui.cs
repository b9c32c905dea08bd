/*
 * Adapts the base analog joystick to Unity UI Images. Init checks the base setup and the collider,
 * then finds the Image on the moving part. InitOriginValues records the touch origin and a
 * movement box derived from the collider. Each touch that hits the joystick re-anchors the origin,
 * and SetVisible toggles the Images.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class VCAnalogJoystickUgui : VCAnalogJoystickBase {
	/// Needed so we don't turn on the sprite if this is UI
	protected Image _movingPartSprite;
	/// true if we are dragging the handle over UI
	private bool _isUI = false;

	/// <summary>
	/// Returns false and stops setup if the base fails, or destroys this gameObject with an error
	/// if no collider is found. If the moving part has no Image of its own, it falls back to one in
	/// its children.
	/// </summary>
	protected override bool Init() {
		bool parentInitialized = base.Init();

		if(!parentInitialized) {
			return false;
		}

		if(_collider == null) {
			VCUtils.DestroyWithError(this.gameObject, "No collider attached to colliderGameObject!  Destroying this gameObject.");
			return false;
		}

		_movingPartSprite = movingPart.GetComponent<Image>();

		if(_movingPartSprite == null) {
			_movingPartSprite = movingPart.GetComponentInChildren<Image>();
		}

		return true;
	}

	protected override void InitOriginValues() {
		_touchOrigin = _colliderCamera.WorldToViewportPoint(movingPart.transform.position);
		_touchOriginScreen = _colliderCamera.WorldToScreenPoint(movingPart.transform.position);
		_movingPartOrigin = movingPart.transform.localPosition;
		Vector3 colliderPos = movingPart.transform.localPosition + _collider.center;
		// The box is centred on the collider's offset from the moving part. For example, a centre
		// of (10,20) and a size of (40,60) give a minimum of (-10,-10) and a maximum of (30,50).
		limitMinVec = new Vector3(colliderPos.x - _collider.size.x / 2, colliderPos.y - _collider.size.y / 2, 0.0f);
		limitMaxVec = new Vector3(colliderPos.x + _collider.size.x / 2, colliderPos.y + _collider.size.y / 2, 0.0f);
	}
	protected override bool Colliding(VCTouchWrapper tw) {
		// Inactive touches are rejected before the containment test.
		if(!tw.Active) {
			return false;
		}

		return AABBContains(tw.position);
	}

	protected override void ProcessTouch(VCTouchWrapper tw) {
		// Deltas are measured either from the handle's current position or from the point where
		// the touch landed.
		if(measureDeltaRelativeToCenter) {
			_touchOrigin = movingPart.transform.position;
			_touchOriginScreen = _colliderCamera.WorldToScreenPoint(movingPart.transform.position);
		} else {
			_touchOrigin = _colliderCamera.ScreenToWorldPoint(tw.position);
			_touchOriginScreen.x = tw.position.x;
			_touchOriginScreen.y = tw.position.y;

		}

		// Moves both parts to the touch point while keeping each part's own world z. It then
		// rebases the moving part's origin to its new local x and y, but keeps the local z it had
		// before the move.
		if(positionAtTouchLocation) {
			float movingPartZ = movingPart.transform.localPosition.z;
			Vector3 touchOrigin = _touchOrigin;
			touchOrigin.z = basePart.transform.position.z;
			basePart.transform.position = touchOrigin;
			touchOrigin.z = movingPart.transform.position.z;
			movingPart.transform.position = touchOrigin;

			_movingPartOrigin.Set(movingPart.transform.localPosition.x, movingPart.transform.localPosition.y, movingPartZ);
		}
	}

	protected override void SetVisible(bool visible, bool forceUpdate) {

		bool isUI = false;
		if (visible && Input.touchCount > 0) {	
			if(EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId)) {			
				isUI = true;		
			}	
		}
		isUI = false;

		// Skips the work when the visibility is unchanged, unless forceUpdate is set.
		if(!forceUpdate && _visible == visible) {
			return;
		}

		if(_visibleBehaviourComponents == null) {
			// The base part's Images are collected once and cached, so Images added later are not
			// toggled.
			_visibleBehaviourComponents = new List<Behaviour>(basePart.GetComponentsInChildren<Image>());
		}

		foreach(Behaviour go in _visibleBehaviourComponents) {
			go.enabled = visible;
		}

		_movingPartVisible = visible && !hideMovingPart && !_isUI && !isUI;
		_movingPartSprite.enabled = _movingPartVisible;
		// Also enable any inner sprites
		foreach(Image innerSprite in movingPart.GetComponentsInChildren<Image>()) {
			innerSprite.enabled = _movingPartVisible;
		}

		_visible = visible;
		_isUI = isUI;
	}

	protected override void SetPosition(GameObject go, Vector3 vec) {
		// Replaces only x and y, so the object keeps its depth.
		go.transform.localPosition = new Vector3(vec.x, vec.y, go.transform.localPosition.z);
	}

	protected override void UpdateDelta() {
		base.UpdateDelta();
	}
}
