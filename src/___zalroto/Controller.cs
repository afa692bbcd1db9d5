using System.Windows;

namespace ___zalroto
{
    public abstract class ActionBase : TypeHandler
    {
    }

    public static class EventControllerFactory
    {
    }
}
