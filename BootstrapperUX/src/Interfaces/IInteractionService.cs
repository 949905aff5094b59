using System;

namespace BootstrapperUX.Interfaces
{
    /// <summary>
    /// What the view models ask of the bootstrapper's UI thread and window
    /// </summary>
    public interface IInteractionService
    {
        void CloseUIAndExit();

        void RunOnUIThread(Action body);

        IntPtr GetMainWindowHandle();
    }
}
