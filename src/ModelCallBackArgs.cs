using UnityEngine;

/// <summary>Called with a loaded model (null when it could not be loaded) and the arguments given to the load.</summary>
public delegate void ModelCallBackArgs(GameObject model, params object[] args);
