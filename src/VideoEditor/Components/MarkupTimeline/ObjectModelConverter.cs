using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using VideoEditor.Components.MarkupTimelineObject;

namespace VideoEditor.Components.MarkupTimeline
{
    /// <summary>
    /// Finds the timeline model of an active object: the values are the object's ID and the
    /// timeline's ObjectModels.
    /// </summary>
    public sealed class ObjectModelConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var objectModels = values[1] as Dictionary<int, MarkupTimelineObjectModel>;
            MarkupTimelineObjectModel objectModel;
            if (objectModels == null || !(values[0] is int) || !objectModels.TryGetValue((int)values[0], out objectModel))
                return null;
            return objectModel;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
