namespace Engine.Events
{
    // Named by aliases in PlayerMainPanel.15; no member of them is used.

    /// <summary>Kinds of engine event.</summary>
    public enum EventType
    {
    }

    /// <summary>Arguments of an engine event.</summary>
    public class EventArgs
    {
    }

    /// <summary>Handles an engine event.</summary>
    public delegate void EventHandler(EventType type, EventArgs args);
}
