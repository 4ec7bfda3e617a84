/*
 * Error the client raises when an object already exists; construction only forwards to
 * BaseException.
 */
using System;
using System.Runtime.Serialization;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
	[DataContract]
	sealed class ObjectExistsException : BaseException
	{
		internal ObjectExistsException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}
