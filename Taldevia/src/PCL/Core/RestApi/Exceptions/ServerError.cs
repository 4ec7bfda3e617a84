/*
 * Error codes grouped into numeric bands: general codes from 0, request and resource errors from
 * 100, and subsystem errors from 900.
 */
namespace Taldevia.PCL.Core.RestApi.Exceptions
{
    /// <summary>
    /// Server error enum.
    /// </summary>
    internal enum ServerError
    {
        /// <summary>
        /// Implicit values: None is 0, Unimplemented is 1 and RouteNotFound is 2.
        /// </summary>
        None,
        Unimplemented,
        RouteNotFound,
        /// <summary>
        /// The explicit value restarts the numbering, so TokenError is 101 and InvalidParameters is
        /// 113.
        /// </summary>
        TokenMissing = 100,
        TokenError,
        PostBodyError,
        NameInvalid,
        ObjectAlreadyExists,
        ProjectIdNotFound,
        QueueNameNotFound,
        MessageIdInvalid,
        MessageEmpty,
        SizeLimitExceeded,
        UnknownExceptionError,
        AccountError,
        AccessDenied,
        InvalidParameters,
        /// <summary>
        /// SubsystemCreationError is 901, through to SubsystemUpdateError at 906.
        /// </summary>
        SubsystemError = 900,
        SubsystemCreationError,
        SubsystemDeletionError,
        SubsystemInvalidMessage,
        SubsystemMessageMismatch,
        SubsystemApiError,
        SubsystemUpdateError
    }
}
