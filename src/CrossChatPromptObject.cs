using UnityEngine;
using Object = UnityEngine.Object;

public class CrossChatPromptObject : APromptObject {
	public CrossChatPromptObject( GameObject _go, float _duration ) : base(_go, _duration ) {
	}
	
	/// <summary>
	/// Null or empty text is ignored; nothing is shown for any input.
	/// </summary>
	public override void Set( object strObj, Vector3 v1, Vector3 v2, int flag = 0) {
		if( strObj == null ) {
			return;
		}
		
		string info = strObj as string;
		if( string.IsNullOrEmpty( info ) ) {
			return;
		}
		
	}
}
