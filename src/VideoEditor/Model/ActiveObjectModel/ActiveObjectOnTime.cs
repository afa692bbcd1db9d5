namespace VideoEditor.Model.ActiveObjectModel
{
    /// <summary>
    /// Представляет активную область вида <see cref="ActiveObjectKind.OnTime"/>
    /// </summary>    
    public sealed class ActiveObjectOnTime : ActiveObject
    {
        /// <summary>
        /// The id is passed unchanged to the base constructor.
        /// </summary>
        public ActiveObjectOnTime(int id) : base(id)
        {
        }

        /// <summary>
        /// Вид активной области
        /// </summary>
        public override ActiveObjectKind Kind
        {
            get { return ActiveObjectKind.OnTime; }
        }
    }
}
