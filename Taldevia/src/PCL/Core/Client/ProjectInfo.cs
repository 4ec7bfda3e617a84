/*
 * Immutable pair of a project id and name, plus a List-based collection type and an extension that
 * copies any sequence of them into that collection. The strings are stored as given, with no null
 * checks, and the collection holds the same ProjectInfo references as the source.
 */
namespace Taldevia.PCL.Core.Client
{
    using System.Collections.Generic;

    /// <summary>
    /// Project information.
    /// </summary>
    internal sealed class ProjectInfo
    {
        /// <summary>
        /// Project identifier.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Project name.
        /// </summary>
        public string Name { get; }

        internal ProjectInfo(string id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Convert to a useful string.
        /// </summary>
        public override string ToString() => $"{{{nameof(ProjectInfo)}: {nameof(Id)}={Id}, {nameof(Name)}={Name}}}";
    }

    /// <summary>
    /// Project information collection.
    /// </summary>
    internal sealed class ProjectInfoCollection : List<ProjectInfo>
    {
        internal ProjectInfoCollection(IEnumerable<ProjectInfo> collection) : base(collection)
        {
        }
    }

    /// <summary>
    /// Extension methods for <see cref="ProjectInfoCollection"/>.
    /// </summary>
    internal static class ProjectInfoCollectionExtensions
    {
        /// <summary>
        /// Enumerates source once into a new list; a null source is rejected by the List
        /// constructor with ArgumentNullException.
        /// </summary>
        internal static ProjectInfoCollection AsProjectInfoCollection(this IEnumerable<ProjectInfo> source) => new ProjectInfoCollection(source);
    }
}
