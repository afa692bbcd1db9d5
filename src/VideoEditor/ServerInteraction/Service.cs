namespace VideoEditor.ServerInteraction
{
    /// <summary>
    /// One widget of the user on the portal.
    /// </summary>
    public class Service
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public ServiceData ServiceType { get; set; }
    }
}
