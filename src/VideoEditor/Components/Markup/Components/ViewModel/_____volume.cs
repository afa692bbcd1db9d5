using VideoEditor.UI.Effects;
using VideoEditor.UI.SampleProperties;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VideoEditor.Model.ActiveObjectModel;
using VideoEditor.Model.ActiveObjectModel.Events;
using VideoEditor.UI;
using VideoEditor.UI.SampleProperties.Models;
using VideoEditor.UI.SampleProperties.ViewModels;
using VideoEditor.UI.Events;
using VideoEditor.UI.VolumeAdjustment;
using GuiLabs.Undo;
using VideoEditor.Services;
using VideoEditor.Breeze.Commands;
using VideoEditor.Model.Event;
using ___zalroto;

namespace VideoEditor.Components.Markup.Components.ViewModel
{
    /// <summary>
    /// Returns a handler carrying CheckFrameEventArgs, used when a frame is checked for active
    /// objects.
    /// </summary>
    public delegate EventHandler<CheckFrameEventArgs> CheckFrameForActiveObjectHandler();
}
