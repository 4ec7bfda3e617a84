using System;
using System.Runtime.Serialization;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
	/// <summary>
	/// Base exception class that will be used by all exceptions
	/// </summary>
	[DataContract]
	class BaseException : Exception
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <remarks>
		/// Should never be called
		/// </remarks>
		protected BaseException(string message = null, Exception innerException = null)
			: base (message, innerException)
		{
		}
	}
}
