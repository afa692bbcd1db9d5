/*
 * Hides the welcome screen, but first writes the model's ShowWelcomeScreen flag as text, under a
 * fixed key, into the settings file at the configured project file path.
 */
using VideoEditor.Log;
using VideoEditor.Properties;


namespace VideoEditor.Commands
{
    public sealed class CloseWelcomeScreenCommand : ModelCommandBase<MainWindowModel>
    {
        public CloseWelcomeScreenCommand(MainWindowModel model) : base(model)
        {
        }

        public override void Execute(object parameter)
        {
            XmlSettingsProgram.WriteParameters(Settings.Default.EditProjectFilePath, new [] { ReservedStatics.blo("lWPHhZS\\PRZl\\MZZQ"), Model.ShowWelcomeScreen.ToString() });

            Model.WelcomeScreenVisible = false;
        }

        public override bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
