using System;

namespace UnInstall
{
    /// <summary>
    /// Arguments of IUninstallService.ProgressedChanged and Finished.
    /// </summary>
    public class UninstallEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of IUninstallService.ValidationFinished.
    /// </summary>
    public class ValidationEventArgs : EventArgs
    {
    }
}
