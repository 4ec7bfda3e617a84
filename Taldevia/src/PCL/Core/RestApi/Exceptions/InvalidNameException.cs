/*
 * Error the client raises for an invalid name; it only forwards message and inner exception to
 * BaseException.
 */
using System;
using System.Runtime.Serialization;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
	[DataContract]
	sealed class InvalidNameException : BaseException
	{
		internal InvalidNameException(string message = null, Exception innerException = null)
			: base(message, innerException)
		{
		}
	}
}
