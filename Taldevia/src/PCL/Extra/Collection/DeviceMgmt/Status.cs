namespace Taldevia.PCL.Extra.Collection.DeviceMgmt
{
    /// <summary>Status of a given print queue.</summary>
    internal enum Status
    {
        /// <summary>
        /// Three-valued so that "not known" stays apart from False; False is 1, not 0.
        /// </summary>
        Unknown,
        False,
        True
    }
}
