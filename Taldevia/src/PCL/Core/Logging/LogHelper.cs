using System;
using System.Runtime.CompilerServices;
using Taldevia.PCL.Common;

namespace Taldevia.PCL.Core.Logging
{
	/// <summary>
	/// A logging helper class that makes it easy to create concise log messages with a profusion
	/// of source code detail about where the message was issued.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough]
	internal sealed class LogHelper
	{
		// ************************************************************************************************
		// Properties.														               [private, instance]
		// ************************************************************************************************

		/// <summary>
		/// Gets the fully qualified name of the class associated with this log helper instance.
		/// </summary>
		string FullClassName { get; }

		/// <summary>
		/// Gets the short name of the class associated with this log helper instance.
		/// </summary>
		string ShortClassName { get; }

		// ************************************************************************************************
		// Methods.															               [public, instance]
		// ************************************************************************************************

		/// <summary>
		/// Initializes a new log helper instance that can be used to log messages that relate to a
		/// particular class.
		/// </summary>
		/// <param name="fullClassName">The source class name to use for all log messages from this log helper.</param>
		public LogHelper(string fullClassName)
		{
			// A null class name is rejected here, so ShortClassName and every message from this
			// instance always carry a non-null source name.
			ThrowIf.ParamNull(fullClassName, nameof(fullClassName));
			FullClassName = fullClassName;
			// The short name is computed once and reused by every method and scope entry. For
			// example, "A.B.Widget" becomes "Widget".
			ShortClassName = ToShortClassName(fullClassName);
		}

		/// <summary>
		/// Flushes the queue of log messages awaiting final processing, including any messages currently
		/// being processed.
		/// </summary>
		/// <remarks>
		/// Normally this method is called by the application just before it terminates to ensure that
		/// any remaining log messages are processed before the application goes away completely. Any
		/// messages submitted after this method is called will not be processed.
		/// </remarks>
		public void Flush()
		{
			// Any message written after this call is not processed, so call it only at shutdown,
			// not between batches of logging.
			Logger.Flush();
		}

		/// <summary>
		/// Logs an error message.
		/// </summary>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Error(string format, params object[] args)
		{
			// A null format or argument array throws here, before anything is written, so a bad
			// call never produces a partial entry.
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			// With no arguments the format is logged as it is. Braces in a plain message such as
			// "set {a}" are then kept literally instead of making string.Format throw a
			// FormatException. Once arguments are given, unmatched braces do throw.
			Logger.Write(SeverityLevel.Error, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}

		/// <summary>
		/// Logs the .ToString() information associated with an exception.
		/// </summary>
		/// <param name="ex">Any exception object.</param>
		public void Error(Exception ex)
		{
			// The exception's full ToString() is logged, which includes the type, message and
			// stack trace. A null exception throws instead of logging an empty entry.
			ThrowIf.ParamNull(ex, nameof(ex));
			Logger.Write(SeverityLevel.Error, ex.ToString(), FullClassName);
		}

		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code.
		/// </summary>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void ErrorFileAndLine(
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			// The caller's file path is supplied by the compiler. It is null only when a caller
			// passes null explicitly, and that is rejected here.
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			// The null argument leaves the fourth field of Logger.Write empty. The file and line
			// go into the last two fields so the entry can point at the calling statement.
			Logger.Write(SeverityLevel.Error, message, FullClassName, null, srcFilePath, srcLineNo);
		}

		/// <summary>
		/// Logs a warning message.
		/// </summary>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Warn(string format, params object[] args)
		{
			// Same rule as in Error: null format or null argument array throws, and an empty
			// argument array skips formatting.
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			Logger.Write(SeverityLevel.Warning, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}

		/// <summary>
		/// Logs a warning message if the specified condition is true. 
		/// </summary>
		/// <param name="condition">A condition to test for.</param>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Warn(bool condition, string format, params object[] args)
		{
			// The condition is tested before the null checks. A false condition therefore returns
			// quietly even when the format or arguments are null.
			if (!condition) return;
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			Logger.Write(SeverityLevel.Warning, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}

		/// <summary>
		/// Logs the .ToString() information associated with an exception.
		/// </summary>
		/// <param name="ex">Any exception object.</param>
		public void Warn(Exception ex)
		{
			ThrowIf.ParamNull(ex, nameof(ex));
			Logger.Write(SeverityLevel.Warning, ex.ToString(), FullClassName);
		}

		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code.
		/// </summary>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void WarnFileAndLine(
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			Logger.Write(SeverityLevel.Warning, message, FullClassName, null, srcFilePath, srcLineNo);
		}
		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code,
		/// if the specified condition is true.
		/// </summary>
		/// <param name="condition">A condition to test for.</param>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void WarnFileAndLine(
			bool condition,
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			// The condition is tested first, so nothing is checked or written when it is false.
			// The compiler-supplied line number still refers to this call site.
			if (!condition) return;
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			Logger.Write(SeverityLevel.Warning, message, FullClassName, null, srcFilePath, srcLineNo);
		}

		/// <summary>
		/// Logs a trace message. In legacy log helper implementations, this was assigned the verbose level.
		/// </summary>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Trace(string format, params object[] args)
		{
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			Logger.Write(SeverityLevel.Trace, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}
		/// <summary>
		/// Logs a trace message if the specified condition is true. This
		/// was the legacy 'Verbose' level.
		/// </summary>
		/// <param name="condition">A condition to test for.</param>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Trace(bool condition, string format, params object[] args)
		{
			// The condition is tested first, so nothing is checked or written when it is false,
			// even with null arguments.
			if (!condition) return;
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			Logger.Write(SeverityLevel.Trace, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}
		/// <summary>
		/// Logs the .ToString() information associated with an exception.
		/// This was the legacy 'Verbose' level.
		/// </summary>
		/// <param name="ex">Any exception object.</param>
		public void Trace(Exception ex)
		{
			ThrowIf.ParamNull(ex, nameof(ex));
			Logger.Write(SeverityLevel.Trace, ex.ToString(), FullClassName);
		}

		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code
		/// at the 'Verbose' level.
		/// </summary>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void TraceFileAndLine(
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			Logger.Write(SeverityLevel.Trace, message, FullClassName, null, srcFilePath, srcLineNo);
		}

		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code
		/// at the 'Verbose' level if the specified condition is true.
		/// </summary>
		/// <param name="condition">A condition to test for.</param>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void TraceFileAndLine(
			bool condition,
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			// The condition is tested first, so nothing is checked or written when it is false.
			if (!condition) return;
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			Logger.Write(SeverityLevel.Trace, message, FullClassName, null, srcFilePath, srcLineNo);
		}

		/// <summary>
		/// Logs a message and causes the nested message level to increase automatically.  Disposing of the
		/// result causes the nested message level to be decreased and a return message to be generated.
		/// </summary>
		/// <param name="parameters">
		/// An optional string describing the parameters that were passed to the method and their values.
		/// </param>
		/// <param name="memberName">
		/// This argument is automatically populated with the name of the calling method.
		/// </param>
		/// <returns>An IDisposable instance that can be used to cause the message nest level to collapse.</returns>
		/// <remarks>
		/// For example, if you call LogMethod("FindFiles()",...) message nesting level may look like this:
		/// <code>
		/// (call):    LogMethod()
		/// (lvl 1):        File Not Found
		/// (lvl 1):        End of Method
		/// </code>
		/// </remarks>
		public IDisposable TraceMethod(
			string parameters = null,
			[CallerMemberName] string memberName = "")
		{
			// The caller's member name is turned into "ShortClass.Method" here. The returned
			// object must be disposed, usually with a using block, or the closing line and elapsed
			// time are never written.
			return new AutoMethodImpl(SeverityLevel.Trace, ToClassAndMethodName(memberName), parameters);
		}

		/// <summary>
		/// Logs a debug message. In legacy log helper implementations, this was assigned the informational level.
		/// </summary>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Debug(string format, params object[] args)
		{
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			Logger.Write(SeverityLevel.Debug, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}
		/// <summary>
		/// Logs the debug message if the specified condition is true. This was the legacy 'Informational' level.
		/// </summary>
		/// <param name="condition">A condition to test for.</param>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Debug(bool condition, string format, params object[] args)
		{
			// The condition is tested first, so nothing is checked or written when it is false.
			if (!condition) return;
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			Logger.Write(SeverityLevel.Debug, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}
		/// <summary>
		/// Logs the .ToString() information associated with an exception. This was the legacy 'Informational' level.
		/// </summary>
		/// <param name="ex">Any exception object.</param>
		public void Debug(Exception ex)
		{
			ThrowIf.ParamNull(ex, nameof(ex));
			Logger.Write(SeverityLevel.Debug, ex.ToString(), FullClassName);
		}

		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code
		/// at the 'Debug' level.
		/// </summary>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void DebugFileAndLine(
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			Logger.Write(SeverityLevel.Debug, message, FullClassName, null, srcFilePath, srcLineNo);
		}
		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code
		/// at the 'Debug' level if the specified condition is true.
		/// </summary>
		/// <param name="condition">A condition to test for.</param>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void DebugFileAndLine(
			bool condition,
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			// The condition is tested first, so nothing is checked or written when it is false.
			if (!condition) return;
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			Logger.Write(SeverityLevel.Debug, message, FullClassName, null, srcFilePath, srcLineNo);
		}

		/// <summary>
		/// Logs a message and causes the nested message level to increase automatically.  Disposing of the
		/// result causes the nested message level to be decreased and a return message to be generated.
		/// </summary>
		/// <param name="parameters">
		/// An optional string describing the parameters that were passed to the method and their values.
		/// </param>
		/// <param name="memberName">
		/// This argument is automatically populated with the name of the calling method.
		/// </param>
		/// <returns>An IDisposable instance that can be used to cause the message nest level to collapse.</returns>
		/// <remarks>
		/// For example, if you call LogMethod("FindFiles()",...) message nesting level may look like this:
		/// <code>
		/// (call):    LogMethod()
		/// (lvl 1):        File Not Found
		/// (lvl 1):        Found 1 Files
		/// (return):  return
		/// </code>
		/// </remarks>
		public IDisposable DebugMethod(
			string parameters = null,
			[CallerMemberName] string memberName = "")
		{
			// Same as TraceMethod, but entry and exit are written at the Debug level. Only
			// disposing the result writes the closing line.
			return new AutoMethodImpl(SeverityLevel.Debug, ToClassAndMethodName(memberName), parameters);
		}

		/// <summary>
		/// Logs a message and causes the nested message level to increase automatically.  Disposing of the
		/// result causes the nested message level to be decreased and a return message to be generated.
		/// </summary>
		/// <param name="scopeName">A string describing the scope being entered.</param>
		/// <returns>An IDisposable instance that can be used to cause the message nest level to collapse.</returns>
		/// <remarks>
		/// For example, if you call LogMethod("FindFiles()",...) message nesting level may look like this:
		/// <code>
		/// (call):    LogMethod()
		/// (lvl 1):        File Not Found
		/// (lvl 1):        Found 1 Files
		/// (return):  return
		/// </code>
		/// </remarks>
		public IDisposable DebugScope(string scopeName)
		{
			// The scope name is not null-checked. A null name is simply concatenated as empty text
			// into the banner.
			return new AutoScopeImpl(SeverityLevel.Debug, scopeName);
		}

		// ------------------------------------------------------------------------------------------------
		// The following methods support explicit control over the severity level of messages being logged.
		// ------------------------------------------------------------------------------------------------

		/// <summary>
		/// Logs a message at the specified severity level.
		/// </summary>
		/// <param name="severity">The severity level used to report the message.</param>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Log(SeverityLevel severity, string format, params object[] args)
		{
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			Logger.Write(severity, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}

		/// <summary>
		/// Logs a message at the specified severity level if the specified condition is true.
		/// </summary>
		/// <param name="condition">A condition to test for.</param>
		/// <param name="severity">The severity level used to report the message.</param>
		/// <param name="format">A standard string format for the message.</param>
		/// <param name="args">Any number of method arguments that will be formatted into the message. May not be null.</param>
		public void Log(bool condition, SeverityLevel severity, string format, params object[] args)
		{
			// The condition is tested first, so nothing is checked or written when it is false.
			if (!condition) return;
			ThrowIf.ParamNull(format, nameof(format));
			ThrowIf.ParamNull(args, nameof(args));
			Logger.Write(severity, (args.Length == 0) ? format : string.Format(format, args), FullClassName);
		}

		/// <summary>
		/// Logs the type and .ToString() information associated with an exception at the specified severity level.
		/// </summary>
		/// <param name="severity">The severity level used to report the message.</param>
		/// <param name="ex">Any exception object.</param>
		public void Log(SeverityLevel severity, Exception ex)
		{
			// Unlike the other exception overloads, this one has no null check before ToString().
			Logger.Write(severity, ex.ToString(), FullClassName);
		}

		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code
		/// at the specified severity level.
		/// </summary>
		/// <param name="severity">The severity level used to report the message.</param>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void LogFileAndLine(
			SeverityLevel severity,
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			Logger.Write(severity, message, FullClassName, null, srcFilePath, srcLineNo);
		}
		/// <summary>
		/// Logs a message along with the CurrentFilePath and CurrentLineNumber fields from the source code
		/// at the specified severity level if the specified condition is true.
		/// </summary>
		/// <param name="condition">A condition to test for.</param>
		/// <param name="severity">The severity level used to report the message.</param>
		/// <param name="message">A pre-formatted message string.</param>
		/// <param name="srcFilePath">The file path to the source code that issued the message.</param>
		/// <param name="srcLineNo">The source code line number from which the message was issued.</param>
		public void LogFileAndLine(
			bool condition,
			SeverityLevel severity,
			string message,
			[CallerFilePath] string srcFilePath = "",
			[CallerLineNumber] int srcLineNo = 0)
		{
			// The condition is tested first, so nothing is checked or written when it is false.
			if (!condition) return;
			ThrowIf.ParamNull(message, nameof(message));
			ThrowIf.ParamNull(srcFilePath, nameof(srcFilePath));
			Logger.Write(severity, message, FullClassName, null, srcFilePath, srcLineNo);
		}

		/// <summary>
		/// Logs a data value at the data level without adding any additional information.
		/// </summary>
		/// <param name="message">Any kind of data string.</param>
		public void Data(string message)
		{
			ThrowIf.ParamNull(message, nameof(message));
			// No class name is passed, so data entries carry only the raw text and no source.
			Logger.Write(SeverityLevel.Data, message);
		}

		/// <summary>
		/// Logs a message and causes the nested message level to increase automatically.  Disposing of the
		/// result causes the nested message level to be decreased and a return message to be generated.
		/// </summary>
		/// <param name="severity">The severity level used to report the message.</param>
		/// <param name="parameters">
		/// An optional string describing the parameters that were passed to the method and their values.
		/// </param>
		/// <param name="memberName">
		/// This argument is automatically populated with the name of the calling method.
		/// </param>
		/// <returns>An IDisposable instance that can be used to cause the message nest level to collapse.</returns>
		/// <remarks>
		/// For example, if you call LogMethod("FindFiles()",...) message nesting level may look like this:
		/// <code>
		/// (call):    LogMethod()
		/// (lvl 1):        File Not Found
		/// (lvl 1):        Found 1 Files
		/// (return):  return
		/// </code>
		/// </remarks>
		public IDisposable LogMethod(
			SeverityLevel severity,
			string parameters = null,
			[CallerMemberName] string memberName = "")
		{
			// The severity is given by the caller, so method entry and exit can be logged at any
			// level. The closing line uses the same level as the opening line.
			return new AutoMethodImpl(severity, ToClassAndMethodName(memberName), parameters);
		}

		/// <summary>
		/// Logs a message and causes the nested message level to increase automatically.  Disposing of the
		/// result causes the nested message level to be decreased and a return message to be generated.
		/// </summary>
		/// <param name="severity">The severity level used to report the message.</param>
		/// <param name="scopeName">A string describing the scope being entered.</param>
		/// <returns>An IDisposable instance that can be used to cause the message nest level to collapse.</returns>
		/// <remarks>
		/// For example, if you call LogMethod("FindFiles()",...) message nesting level may look like this:
		/// <code>
		/// (call):    LogMethod()
		/// (lvl 1):        File Not Found
		/// (lvl 1):        Found 1 Files
		/// (return):  return
		/// </code>
		/// </remarks>
		public IDisposable LogScope(
			SeverityLevel severity,
			string scopeName)
		{
			// The begin and end banners are both written at the given severity. The end banner
			// appears only when the result is disposed.
			return new AutoScopeImpl(severity, scopeName);
		}

		// ************************************************************************************************
		// Methods.															 [private, instance]
		// ************************************************************************************************

		/// <summary>
		/// Extracts the "ClassName.MethodName" part of the specified fully qualified method name.
		/// </summary>
		/// <param name="methodName">
		/// A string that represents a fully qualified method name.
		/// </param>
		/// <returns>A string in the form "ClassName.MethodName".</returns>
		string ToClassAndMethodName(string methodName)
		{
			// Clean up the class or method name, if necessary.
			methodName = methodName ?? string.Empty;

			// Handle constructors, too.
			if (methodName == ".ctor") return ShortClassName + methodName;

			// Replace the class name in the method name, if necessary.
			int i = methodName.LastIndexOf('.');
			// The dot must be neither the first nor the last character. Names like ".x" or "Foo."
			// are kept whole rather than cut to an empty or odd tail. For example, "N.C.Run"
			// becomes "Run".
			if ((i > 0) && (i < methodName.Length - 1))
				methodName = methodName.Substring(i + 1);

			// With ShortClassName "Widget" and member "Run", the result is "Widget.Run". The
			// ".ctor" case returns earlier because its leading dot would otherwise give
			// "Widget..ctor".
			return ShortClassName + '.' + methodName;
		}

		/// <summary>
		/// Extracts the ClassName portion the specified fully qualified class name.
		/// </summary>
		/// <param name="className">A string that represents a fully qualified class name.</param>
		/// <returns>A string in the form "ClassName".</returns>
		static string ToShortClassName(string className)
		{
			// Clean up the class or method name, if necessary.
			className = className ?? string.Empty;

			// Replace the class name in the method name, if necessary.
			int i = className.LastIndexOf('.');
			// The dot must be neither the first nor the last character, so a name with a leading
			// or trailing dot is returned unchanged. A name with no dot is returned as it is.
			if ((i > 0) && (i < className.Length - 1))
				className = className.Substring(i + 1);

			// For example, "A.B.Widget" becomes "Widget", and "Widget" stays "Widget".
			return className;
		}

		/// <summary>
		/// Implements the automatic log method and scope feature of this class.
		/// </summary>
		private sealed class AutoMethodImpl : IDisposable
		{
			// Construction and Destruction.										[internal, instance]

			/// <summary>
			/// Initializes a new instance, writes the "Method( parameters )" message entry, and increases 
			/// the message indentation level.
			/// </summary>
			/// <param name="severity">The severity level used to report the message.</param>
			/// <param name="methodName">The name of the method being called.</param>
			/// <param name="parameters">The method parameters, if any.</param>
			internal AutoMethodImpl(SeverityLevel severity, string methodName, string parameters = null)
			{
				// Assign the method variables.
				_severity = severity;
				// The same name labels both the opening and the closing lines, so the two can be
				// matched in the output.
				_methodName = methodName;
				// The clock is read before the opening lines are written, so the elapsed time
				// includes the cost of logging the entry.
				_timestamp = DateTime.Now;

				// Log that the method is being called.
				Logger.Write(_severity, string.Format(string.IsNullOrWhiteSpace(parameters) ? "{0}()" : "{0}({1})", _methodName, parameters), null, _methodName);

				// Indent all of the calls in the method.
				Logger.Write(_severity, "{");
			}

			// Methods.																	[public, instance]

			/// <summary>
			/// Writes the message indicating that the method has returned, and decrements the indentation level.
			/// </summary>
			public void Dispose()
			{
				// Calculate the elapsed time.
				TimeSpan elapsed = DateTime.Now - _timestamp;

				// Unindent the method.
				Logger.Write(_severity, $"}} // {_methodName} - {elapsed.TotalMilliseconds:#,0} msec ({elapsed:hh\\:mm\\:ss\\.ffff})", null, _methodName);
			}

			/// <summary>
			/// These fields are fixed at construction. Dispose therefore reports the same level and
			/// name as the opening line.
			/// </summary>
			private readonly SeverityLevel _severity;
			private readonly string _methodName;
			private readonly DateTime _timestamp;
		}

		/// <summary>
		/// Implements the automatic log method and scope feature of this class.
		/// </summary>
		private sealed class AutoScopeImpl : IDisposable
		{
			// Construction and Destruction.										[internal, instance]

			/// <summary>
			/// Initializes a new log entry, a create scope named by the supplied parameters
			/// for the scope, and increases the message indentation level.
			/// </summary>
			/// <param name="severity">The severity level used to report the message.</param>
			/// <param name="scopeName">The name of the method being called.</param>
			internal AutoScopeImpl(SeverityLevel severity, string scopeName)
			{
				// Assign the method variables.
				_severity = severity;
				// A null scope name is concatenated as empty text, which gives " Begin  " rather
				// than an exception.
				_scopeName = scopeName;

				// Log that the method is being called.
				string head = " Begin " + _scopeName + " ";
				// The banner is padded toward 80 characters. For example, " Begin Load " is 12
				// characters, so (80-12)/2 = 34 dashes go on each side, giving 80 in all. An odd
				// remainder loses one character, and names longer than 78 characters still get one
				// dash per side.
				string side = new string('-', Math.Max(1, (LineLength - head.Length) / 2));
				// The clock is read after the banner text is built and just before it is written,
				// so the elapsed time measures only the scope body and the logging that follows.
				_timestamp = DateTime.Now;
				// The same dash string is used on both sides, so the title stays centred.
				Logger.Write(_severity, side + head + side);
			}

			// Methods.																	[public, instance]

			/// <summary>
			/// Writes the message indicating that the method has returned, and decrements the indentation level.
			/// </summary>
			public void Dispose()
			{
				// Calculate the elapsed time.
				TimeSpan elapsed = DateTime.Now - _timestamp;

				// Unindent the method.
				string tail = $" End {_scopeName}, elapsed: {elapsed:hh\\:mm\\:ss\\.ffff} ({elapsed.TotalMilliseconds:#,0} msec) ";
				// The end banner is padded the same way as the begin banner. Because it is longer,
				// it usually carries fewer dashes. Under the "hh" format, hours wrap at 24, and
				// whole days are shown only in the millisecond count.
				string side = new string('-', Math.Max(1, (LineLength - tail.Length) / 2));
				// The closing banner is written at the same severity as the opening one, so a
				// filter that shows one also shows the other.
				Logger.Write(_severity, side + tail + side);
			}

			// ------------------------------------------------------------------------------------------------
			// Private instance members used in implementing the 'scope' feature of the verbose level logging.
			// ------------------------------------------------------------------------------------------------

			private const int LineLength = 80;
			/// <summary>
			/// These fields are fixed at construction. Dispose therefore reports the same level and
			/// name as the opening banner.
			/// </summary>
			private readonly SeverityLevel _severity;
			private readonly string _scopeName;
			private readonly DateTime _timestamp;
		}
	}
}
