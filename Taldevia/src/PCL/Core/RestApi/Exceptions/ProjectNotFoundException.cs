/*
 * Error raised when a project ID does not lead to a project; it carries that ID for callers.
 */
using System;
using System.Runtime.Serialization;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
    [DataContract]
// ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class ProjectNotFoundException : BaseException
    {
        /// <summary>
        /// The ID of the project that was not found. Never null.
        /// </summary>
        public string ProjectId { get; }

        /// <summary>
        /// With no message given, one is built from the ID; for example, projectId "p1" gives "A
        /// project with the ID 'p1' was not found".
        /// </summary>
        internal ProjectNotFoundException(
            string projectId, string message = null, Exception innerException = null) :
            base(message ?? "A project with the ID '" + projectId + "' was not found", innerException)
        {
            // The base constructor, and so the default message, runs before this check.
            ThrowIf.ParamNull(projectId, "projectId");

            ProjectId = projectId;
        }

        public override string ToString()
        {
            return "{ProjectNotFoundException: ProjectId=" + ProjectId + ", " + base.ToString() + "}";
        }
    }
}
