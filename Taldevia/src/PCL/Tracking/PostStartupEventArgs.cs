using System;
using System.Runtime.InteropServices;

namespace Taldevia.PCL.Tracking
{
    /// <summary>Context that can be set when calling StartAsync() is included when the PostStartupTasks event is fired.</summary>
    [ComVisible(false)]
    internal sealed class PostStartupEventArgs : EventArgs
    {
        public object Context { get; }

        internal PostStartupEventArgs(object context = null)
        {
            Context = context;
        }

        public override string ToString()
        {
            // Context is formatted with its own ToString, so a null context renders as an empty
            // value after "Context=".
            return $"{{{nameof(PostStartupEventArgs)}: Context={Context}}}";
        }
    }
}
