namespace VideoEditor.ServerInteraction
{
    using System.Collections.Generic;

    /// <summary>
    /// A widget type the portal offers, with the user's widgets of that type.
    /// </summary>
    public class ServiceData
    {
        public ServiceData()
        {
            Services = new List<Service>();
        }

        public string ServiceType { get; set; }

        public string Name { get; set; }

        public string Access { get; set; }

        public string Script { get; set; }

        public string About { get; set; }

        public string CreationNotes { get; set; }

        public string EditingNotes { get; set; }

        public List<Service> Services { get; private set; }
    }
}
