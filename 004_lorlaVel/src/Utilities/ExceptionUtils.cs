/*
 * Names an exception by its type without the suffix and decides whether a failure is worth
 * retrying. IsTransient checks in a fixed order and returns at the first match.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace lorlaVel.Utilities
{
    public static class ExceptionUtils
    {
		public static string GetBaseExceptionName(Exception ex)
		{
			var name = ex.GetType().Name;

			// Cuts the name at the last "Exception", ignoring case. QuotaExceededException gives
			// QuotaExceeded, and a name without the word comes back whole.
			var index = name.LastIndexOf("Exception", StringComparison.InvariantCultureIgnoreCase);
			if (index < 0)
				return name;

			return name.Remove(index);
		}

		public static bool IsTransient(Exception ex)
		{
			if (ex is TransientException || ex is QuotaExceededException)
				return true;

			if (ex.InnerException != null && ex.InnerException is TransientException)
				return true;

			if (ex is TaskCanceledException)
				return true;

			if (ex.GetType().Name.Contains("UpdateConcurrency"))
				return true;

			// An ApiException is judged only by its Code, so the timeout and WebException checks
			// below never apply to it.
			if (ex is Connectors.ApiException apiException)
            {
				if (apiException.Code.Contains("Transient") || apiException.Code.Contains("NotReady") || apiException.Code.Contains("QuotaExceeded") || apiException.Code.Contains("UpdateConcurrency"))
					return true;

				return false;
            }

			if (ex.Message.Contains("Timeout") || (ex.InnerException != null && ex.InnerException.Message.Contains("Timeout")))
				return true;

			WebException webException = ex as WebException;
			if (webException == null && ex.InnerException != null)
			{
				webException = ex.InnerException as WebException;
			}
			if (webException != null)
			{
				// Only closed, failed or cancelled connections and timeouts count; other statuses,
				// such as a protocol error, are not retried.
				return new[] { WebExceptionStatus.ConnectionClosed, WebExceptionStatus.Timeout, WebExceptionStatus.ConnectFailure, WebExceptionStatus.RequestCanceled }.Contains(webException.Status);
			}

			return false;
		}
	}
}
