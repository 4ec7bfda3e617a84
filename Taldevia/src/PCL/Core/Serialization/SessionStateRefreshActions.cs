/*
 * Three choices for a session-state refresh: default behaviour, forced refresh or forced stop.
 */
using Taldevia.PCL.Common;
using Taldevia.PCL.Core.RestApi;

namespace Taldevia.PCL.Core.Serialization
{
    internal enum SessionStateRefreshActions
    {
        Default,
        ForceRefresh,
        ForceStop
    }
}
