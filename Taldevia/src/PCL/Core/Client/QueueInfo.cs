/*
 * Immutable description of a queue (its id, name, owning project id and unique name), plus a
 * List-based collection and an extension that materializes any sequence into it. Values are stored
 * unchecked, so null fields are possible, and ToString prints them as empty text.
 */
namespace Taldevia.PCL.Core.Client
{
    using System.Collections.Generic;

    /// <summary>
    /// Queue information.
    /// </summary>
    internal sealed class QueueInfo
    {
        /// <summary>
        /// Queue identifier.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Queue name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Queue's project identifier.
        /// </summary>
        public string ProjectId { get; }

        /// <summary>
        /// Queue's unique name.
        /// </summary>
        public string UniqueName { get; }

        /// <summary>
        /// Internal, so only this assembly creates instances; the four strings are stored in
        /// argument order with no validation.
        /// </summary>
        internal QueueInfo(string id, string name, string projectId, string uniqueName)
        {
            Id = id;
            Name = name;
            ProjectId = projectId;
            UniqueName = uniqueName;
        }

        /// <summary>
        /// Convert to a useful string.
        /// </summary>
        public override string ToString() =>
            $"{{{nameof(QueueInfo)}: {nameof(Id)}={Id}, {nameof(Name)}={Name}, {nameof(ProjectId)}={ProjectId}" +
            $", {nameof(UniqueName)}={UniqueName}}}";
    }

    /// <summary>
    /// Queue information collection.
    /// </summary>
    internal sealed class QueueInfoCollection : List<QueueInfo>
    {
        internal QueueInfoCollection(IEnumerable<QueueInfo> collection) : base(collection) { }
    }

    /// <summary>
    /// Extension methods for <see cref="QueueInfoCollection"/>.
    /// </summary>
    internal static class QueueInfoCollectionExtensions
    {
        /// <summary>
        /// Copies the sequence at once, so later changes to source do not show in the collection; a
        /// null source throws ArgumentNullException from the List constructor.
        /// </summary>
        internal static QueueInfoCollection AsQueueInfoCollection(this IEnumerable<QueueInfo> source) => new QueueInfoCollection(source);
    }
}
