/*
 * Error the client raises when access is refused; it adds nothing to BaseException.
 */
using System;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
	sealed class AccessDeniedException : BaseException
	{
		internal AccessDeniedException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}
