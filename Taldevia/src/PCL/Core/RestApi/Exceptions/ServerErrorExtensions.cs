/*
 * Translates each server error code into a display string and into the HTTP status code it stands
 * for. Both methods are plain switches over the same ServerError members and must be kept in step.
 * A member missing from either switch reaches the default branch, as ServerError.None does, and
 * throws ArgumentOutOfRangeException with a message formatted from resources. Callers therefore
 * need a real error value before asking for either form.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using Taldevia.PCL.Core.RestApi.Exceptions;
using Taldevia.PCL.Properties;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
	static class ServerErrorExtensions
	{
		/// <summary>
		/// Each description carries its numeric server code in a "(taldevia:NNN)" prefix followed by
		/// readable text, so TokenMissing, for example, gives "(taldevia:100) Token required for
		/// authentication".
		/// </summary>
		internal static string GetDescription(this ServerError serverError)
		{
			switch (serverError)
			{
				case ServerError.Unimplemented:
					return "(taldevia:001) Not Implemented";
				case ServerError.RouteNotFound:
					return "(taldevia:002) Route Not Found";

				// The 100-range codes cover authentication, request content and account problems,
				// grouped apart from the routing and subsystem codes.
				case ServerError.TokenMissing:
					return "(taldevia:100) Token required for authentication";
				case ServerError.TokenError:
					return "(taldevia:101) Error processing token";

				case ServerError.PostBodyError:
					return "(taldevia:102) POST body does not exist or is not properly formatted";
				case ServerError.NameInvalid:
					return "(taldevia:103) Invalid Name";
				case ServerError.ObjectAlreadyExists:
					return "(taldevia:104) Object already exists";
				case ServerError.ProjectIdNotFound:
					return "(taldevia:105) Project ID Not found";
				case ServerError.QueueNameNotFound:
					return "(taldevia:106) Queue Name Not found";
				case ServerError.MessageIdInvalid:
					return "(taldevia:107) Invalid message ID";
				case ServerError.MessageEmpty:
					return "(taldevia:108) No message bodies to post";
				case ServerError.SizeLimitExceeded:
					return "(taldevia:109) Exceeded the message batch size limit";
				case ServerError.UnknownExceptionError:
					return "(taldevia:110) NORVATEC caught an exception";
				case ServerError.AccountError:
					return "(taldevia:111) Account error";
				case ServerError.AccessDenied:
					return "(taldevia:112) Access denied";
				case ServerError.InvalidParameters:
					return "(taldevia:113) Invalid parameters";

				case ServerError.SubsystemError:
					return "(taldevia:900) Internal subsystem error";
				case ServerError.SubsystemCreationError:
					return "(taldevia:901) Error creating object";
				case ServerError.SubsystemDeletionError:
					return "(taldevia:902) Error deleting object";
				case ServerError.SubsystemInvalidMessage:
					return "(taldevia:903) Invalid message";
				case ServerError.SubsystemMessageMismatch:
					return "(taldevia:904) Message contains mismatched information";
				case ServerError.SubsystemApiError:
					return "(taldevia:905) Internal API error";
				case ServerError.SubsystemUpdateError:
					return "(taldevia:906) Error updating object";
				// None is not a real error, so it is handled like an unknown value and throws.
				case ServerError.None:
					// FALLTHROUGH to the default
				default:
					throw new ArgumentOutOfRangeException(nameof(serverError),
						string.Format(Resources.InternalErrorUnrecognizedValueArg1, serverError));
			}
		}

		/// <summary>
		/// Several codes share one status, so the mapping cannot be reversed: NotFound, for
		/// example, comes from RouteNotFound, ProjectIdNotFound and QueueNameNotFound.
		/// </summary>
		internal static HttpStatusCode GetStatusCode(this ServerError serverError)
		{
			switch (serverError)
			{
				case ServerError.Unimplemented:
					return HttpStatusCode.NotImplemented;
				case ServerError.RouteNotFound:
					return HttpStatusCode.NotFound;

				// Both token problems and AccessDenied map to 401 Unauthorized.
				case ServerError.TokenMissing:
					return HttpStatusCode.Unauthorized;
				case ServerError.TokenError:
					return HttpStatusCode.Unauthorized;

				// A missing or malformed POST body maps to 406 Not Acceptable rather than 400.
				case ServerError.PostBodyError:
					return HttpStatusCode.NotAcceptable;
				case ServerError.NameInvalid:
					return HttpStatusCode.BadRequest;
				// A duplicate object maps to 409 Conflict, the only code with that status.
				case ServerError.ObjectAlreadyExists:
					return HttpStatusCode.Conflict;
				case ServerError.ProjectIdNotFound:
					return HttpStatusCode.NotFound;
				case ServerError.QueueNameNotFound:
					return HttpStatusCode.NotFound;
				case ServerError.MessageIdInvalid:
					return HttpStatusCode.BadRequest;
				case ServerError.MessageEmpty:
					return HttpStatusCode.BadRequest;
				case ServerError.SizeLimitExceeded:
					return HttpStatusCode.BadRequest;
				// UnknownExceptionError and AccountError map to 400 Bad Request, like the
				// parameter errors.
				case ServerError.UnknownExceptionError:
					return HttpStatusCode.BadRequest;
				case ServerError.AccountError:
					return HttpStatusCode.BadRequest;
				case ServerError.AccessDenied:
					return HttpStatusCode.Unauthorized;
				case ServerError.InvalidParameters:
					return HttpStatusCode.BadRequest;

				// Every 900-range subsystem code maps to 400 Bad Request; only Unimplemented
				// yields a 5xx status.
				case ServerError.SubsystemError:
					return HttpStatusCode.BadRequest;
				case ServerError.SubsystemCreationError:
					return HttpStatusCode.BadRequest;
				case ServerError.SubsystemDeletionError:
					return HttpStatusCode.BadRequest;
				case ServerError.SubsystemInvalidMessage:
					return HttpStatusCode.BadRequest;
				case ServerError.SubsystemMessageMismatch:
					return HttpStatusCode.BadRequest;
				case ServerError.SubsystemApiError:
					return HttpStatusCode.BadRequest;
				case ServerError.SubsystemUpdateError:
					return HttpStatusCode.BadRequest;
				// None throws here too, so a status is only available for a real error code.
				case ServerError.None:
					// FALLTHROUGH to the default
				default:
					throw new ArgumentOutOfRangeException(nameof(serverError),
						string.Format(Resources.InternalErrorUnrecognizedValueArg1, serverError));
			}
		}
	}
}
