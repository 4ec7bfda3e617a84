/*
 * Classifies the failures of an HTTP request: network failures, timeouts and the status codes
 * that ask the caller to try again later are transient; an error the server reported by code, or
 * any other status, is not.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Taldevia.PCL.Core.RestApi.Exceptions;

namespace Taldevia.PCL.Core.RestApi.TransientFaultHandling
{
	[DataContract]
	internal sealed class HttpTransientErrorClassifier : ITransientErrorClassifier
	{
		public bool IsTransient(Exception ex)
		{
			var withStatus = ex as HttpRequestExceptionWithStatus;
			if (withStatus != null)
			{
				var status = (int)withStatus.StatusCode;
				return status >= 500 || withStatus.StatusCode == HttpStatusCode.RequestTimeout ||
					withStatus.StatusCode == HttpStatusCode.TooManyRequests;
			}
			return ex is HttpRequestException || ex is WebException || ex is TaskCanceledException;
		}
	}
}
