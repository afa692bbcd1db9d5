using System.Windows;

namespace VideoEditor
{
    public abstract class ActionBase : TypeHandler
    {
    }

    public static class EventControllerFactory
    {
        /// <summary>
        /// Returns the event hub through which the owner sends and receives events.
        /// </summary>
        public static EventHub GetController(object owner)
        {
            return EventHub.Default;
        }
    }
}
