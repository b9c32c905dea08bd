using UnityEngine;
using Object = UnityEngine.Object;

public class CrossScoreAndExpPromptObject : APromptObject {
	public CrossScoreAndExpPromptObject( GameObject _go, float _duration ) : base(_go, _duration ) {
	}
	
	/// <summary>
	/// Non-empty text places and shows the clone at v1; the text itself is not displayed.
	/// </summary>
	public override void Set( object strObj, Vector3 v1, Vector3 v2, int flag = 0) {
		if( strObj == null ) {
			return;
		}
		
		string info = strObj as string;
		if( string.IsNullOrEmpty( info ) ) {
			return;
		}
		
		if( go != null ) {
			go.transform.localPosition = v1;
			go.SetActive( true );
		}
		// Restarts the lifetime so it counts from when the notice is shown, not from creation.
		point = Time.realtimeSinceStartup;
	}
	protected override void RemoveBefore() {
		if( go != null ) {
		}
	}
	public override void Dispose() {
		base.Dispose();
	}
}
