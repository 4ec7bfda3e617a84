/*
 * Error that carries a code the server reported, along with a text description of that code looked
 * up through ServerErrorExtensions.
 */
using System;
using System.Runtime.Serialization;

namespace Taldevia.PCL.Core.RestApi.Exceptions
{
    [DataContract]
// ReSharper disable once ClassNeverInstantiated.Global
    internal sealed class ServerErrorException : BaseException
    {
        /// <summary>
        /// The error code received from the server. Indicates what the error type is. Never null.
        /// </summary>
        public ServerError ErrorCode { get; }

        /// <summary>
        /// Contains the full description/details of the received error. Never null, but may be empty.
        /// </summary>
        public string Details { get; }

        /// <summary>
        /// A message from the caller replaces only the exception's Message; Details always holds
        /// the looked-up description, so the two can differ.
        /// </summary>
        internal ServerErrorException(
            ServerError errorCode, string message = null, Exception innerException = null) : base(
                message ?? ServerErrorExtensions.GetDescription(errorCode), innerException)
        {
            ErrorCode = errorCode;
            Details = ServerErrorExtensions.GetDescription(errorCode);
        }

        public override string ToString()
        {
            // Prints the code both as its enum name and as its numeric value.
            return string.Format("{{ServerErrorException: ErrorCode={0} ({1}), Details={2}, {3}}}",
                ErrorCode, (int)ErrorCode, Details, base.ToString());
        }
    }
}
