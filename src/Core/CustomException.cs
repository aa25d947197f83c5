/*
 * Defines exception types that carry localisation keys for an error popup's title, message and
 * button. CustomException wraps another exception and forwards its Message and StackTrace.
 * CustomNetworkException swaps in fixed not-connected keys, reports its type name as Message and
 * exposes the wrapped message as metadata. LoggableException carries a message and a stack trace
 * given as plain strings, as GlobalErrorHandler builds from Unity log callbacks.
 */
using System;
using System.Collections.Generic;

namespace Alsanor.Adv5.Core
{
	public class CustomException : Exception
	{
		readonly string exceptionTitleLocaKey;
		readonly string exceptionMessageLocaKey;
		readonly string exceptionButtonLocaKey;

		/// <summary>
		/// Holds the wrapped exception, which Message and StackTrace read from, so constructing
		/// with null makes those getters throw NullReferenceException.
		/// </summary>
		protected readonly Exception e;

		/// <summary>
		/// Uses the generic something-went-wrong keys.
		/// </summary>
		public CustomException(Exception e) : this(e, "alert.something_went_wrong.title", "alert.something_went_wrong.desc", "alert.something_went_wrong.button")
		{
		}

		/// <summary>
		/// The parameterless base constructor is used, so InnerException stays null and the wrapped
		/// exception is reachable only through e.
		/// </summary>
		public CustomException(Exception e, string titleKey, string messageKey, string buttonKey)
		{
			this.e = e;
			exceptionTitleLocaKey = titleKey;
			exceptionMessageLocaKey = messageKey;
			exceptionButtonLocaKey = buttonKey; 
		}

		public virtual string ExceptionTitleLocaKey
		{
			get {
				return exceptionTitleLocaKey;
			}
		}

		public virtual string ExceptionMessageLocaKey
		{
			get {
				return exceptionMessageLocaKey;
			}
		}

		public virtual string ExceptionButtonLocaKey
		{
			get {
				return exceptionButtonLocaKey;
			}
		}

		public override string Message
		{
			get {
				return e.Message;
			}
		}

		public override string StackTrace
		{
			get {
				return e.StackTrace;
			}
		}
	}

	public class CustomNetworkException : CustomException
	{
		public CustomNetworkException(Exception e) : base(e)
		{
		}

		public override string ExceptionTitleLocaKey {
			get {
				return "alert.not_connected.title";
			}
		}

		public override string ExceptionMessageLocaKey {
			get {
				return "alert.not_connected.desc";
			}
		}

		public override string ExceptionButtonLocaKey {
			get {
				return "alert.not_connected.button";
			}
		}

		/// <summary>
		/// Returns the type's full name instead of the wrapped message; the wrapped message is
		/// available through Metadata.
		/// </summary>
		public override string Message
		{
			get {
				return string.Format ("{0}", typeof(CustomNetworkException));
			}
		}

		/// <summary>
		/// Builds a new dictionary on every get, so changes made to a returned instance are not
		/// kept.
		/// </summary>
		public Dictionary<string, object> Metadata
		{
			get {
				Dictionary<string, object> eventData = new Dictionary<string, object>();

				eventData["message"] = e.Message;

				return eventData;
			}
		}
	}

	public class LoggableException : Exception
	{
		readonly string stackTrace;

		/// <summary>
		/// Stores the given trace, which StackTrace returns in place of the runtime's own trace.
		/// </summary>
		public LoggableException(string message, string stackTrace) : base(message)
		{
			this.stackTrace = stackTrace;
		}

		public override string StackTrace
		{
			get {
				return stackTrace;
			}
		}
	}
}
