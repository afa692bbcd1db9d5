namespace VideoEditor
{
    /// <summary>
    /// Base of the handlers that act on one type of object (ActionBase).
    /// </summary>
    public abstract class TypeHandler
    {
    }
}
