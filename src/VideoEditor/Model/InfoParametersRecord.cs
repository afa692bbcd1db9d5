namespace VideoEditor.Model
{
    /// <summary>
    /// One line of the media information of a video: a parameter and its value.
    /// </summary>
    public sealed class InfoParametersRecord
    {
        public InfoParametersRecord(string paramName, string paramValue)
        {
            ParamName = paramName;
            ParamValue = paramValue;
        }

        public string ParamName { get; private set; }

        public string ParamValue { get; private set; }
    }
}
