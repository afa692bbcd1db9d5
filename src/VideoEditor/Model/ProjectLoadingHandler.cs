using System;

namespace VideoEditor.Model
{
    /// <summary>
    /// Делегат для обработчика события ProjectLoading.
    /// </summary>
    public delegate EventHandler<ProjectLoadingArgs> ProjectLoadingHandler();
}
