namespace Galletro.Client.Core
{
    /// <summary>
    /// Which kind of object a server message's object flag names (GameCore.GetGameObject): a scene
    /// object, a view, an item of a view (ObjectID ident = view id, serial = item index) or the
    /// current scene.
    /// </summary>
    public enum ObjectEventArg
    {
        EM_Scene = 0,
        EM_View = 1,
        EM_View_Obj = 2,
        EM_Current = 3,
    }
}
