using System.Runtime.InteropServices;

namespace Taldevia.PCL.Tracking
{
    /// <summary>Delegate used to perform tasks after the startup call has completed.</summary>
    [ComVisible(false)]
    internal delegate void PostStartupEventHandler(object sender, PostStartupEventArgs e);
}
