using System.Globalization;
using System.Windows.Input;
using VideoEditor.Log;
using VideoEditor.UI.Dialogs;
using VideoEditor.UI.Service;

namespace VideoEditor.UI.Controls
{
    /// <summary>
    /// The options window's commands: Save writes the options where EditorOptionsViewModel reads
    /// them and closes the window.
    /// </summary>
    public sealed class EditorOptionsCommands
    {
        private readonly EditorOptionsViewModel _model;

        public EditorOptionsCommands(EditorOptionsViewModel model)
        {
            _model = model;
            SaveCommand = new RelayCommand(p => Save());
        }

        public ICommand SaveCommand { get; private set; }

        private void Save()
        {
            XmlSettingsProgram.WriteParameters(ReservedStatics.blo("lZMIV\\Z"), ReservedStatics.blo("oPMK^S~[[MZLL"), _model.DefaultVideoPortal);
            XmlSettingsProgram.WriteParameters("", new[]
                {
                    ReservedStatics.blo("lWPHpOZQl^ROSZ{V^SPX"), _model.ShowOpenSampleDialog.ToString(),
                    ReservedStatics.blo("lWPHhZS\\PRZl\\MZZQ"), _model.ShowWelcomeScreen.ToString(),
                    ReservedStatics.blo("lK^MKoMZIVZHyMPR|JMLPM"), _model.StartPreviewFromCursor.ToString(),
                    ReservedStatics.blo("~SSPHz[VKpJKLV[Z|^QIF"), _model.AllowEditOutsideCanvy.ToString(),
                    ReservedStatics.blo("lWPH~KK^\\WZ[p]UZ\\KL"), _model.ShowAttachedObjects.ToString()
                });
            XmlSettingsProgram.WriteParameters(ReservedStatics.blo("|PSPML"), new[]
                {
                    ReservedStatics.blo("}PM[ZM|PSPM"), _model.BorderColor.ToString(),
                    ReservedStatics.blo("kM^\\TVQX|PSPM"), _model.TrackingColor.ToString()
                });
            var nfi = new NumberFormatInfo { NumberDecimalSeparator = ReservedStatics.blo("\u0011") };
            XmlSettingsProgram.WriteParameters(ReservedStatics.blo("~JKPkM^\\TVQX"), ReservedStatics.blo("kM^\\TVQX"), _model.TrackingSensitivity.ToString(nfi));
            // The loader takes the stored number less one as the index of the preset marker.
            XmlSettingsProgram.WriteParameters(ReservedStatics.blo("oMPUZ\\K"), new[]
                {
                    ReservedStatics.blo("{ZY^JSKr^MTZMv["), (_model.PresetMarkers.IndexOf(_model.SelectedMarker) + 1).ToString(),
                    ReservedStatics.blo("|JLKPRr^MTZMjMS"), _model.MarkerPath,
                    ReservedStatics.blo("jLZ|JLKPRr^MTZM"), _model.UseCustomMarker ? "1" : "0"
                });

            // CloseWelcomeScreenCommand writes the main window's value back when the screen closes.
            _model.MainWindowModel.ShowWelcomeScreen = _model.ShowWelcomeScreen;
            SettingsProject.Instance.LauncherFrequency = _model.UpdateFrequency;
            SettingsProject.Instance.LastSavePath = _model.NewProjectLocation;
            SettingsProject.Save();
            _model.View.Close();
        }
    }
}
