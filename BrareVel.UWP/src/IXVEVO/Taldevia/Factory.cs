/*
 * Builds a Taldevia Api object around the OsSpecific value that
 * Singleton<OsSpecific>.GetInstance() returns.
 */
using Api = global::Taldevia.Api;
using Taldevia.PCL.Common;
using BrareVel.UWP;

namespace IXVEVO.Taldevia
{
    public static class Factory
    {
        public static Api CreateUniqueInstance()
        {
#pragma warning disable CS0618, CA2000
            // Each call constructs a new Api object.
            return new Api(Singleton<OsSpecific>.GetInstance());
#pragma warning restore CS0618, CA2000
        }
    }
}
