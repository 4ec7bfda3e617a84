using System;

namespace Taldevia.PCL.Core.Logging
{
    /// <summary>
    /// Writes log messages to the console, one line each.
    /// </summary>
    internal sealed class ConsoleListener : ILogListener
    {
        private readonly bool _withCaller;

        /// <param name="name">The name of the listener.</param>
        /// <param name="withCaller">Whether a line names the class and method that wrote it.</param>
        public ConsoleListener(string name, bool withCaller)
        {
            Name = name;
            _withCaller = withCaller;
        }

        public string Name { get; }

        public void Flush()
        {
            Console.Out.Flush();
        }

        public void OnLogMessage(SeverityLevel severity, int threadId, string text, string className = null, string methodName = null, string srcFilePath = null, int srcLineNo = 0)
        {
            Console.WriteLine(Format(severity, threadId, text, _withCaller ? className : null, methodName));
        }

        /// <summary>
        /// One log line: local time, severity, thread, the caller when given, and the text.
        /// </summary>
        internal static string Format(SeverityLevel severity, int threadId, string text, string className, string methodName)
        {
            var caller = className == null ? string.Empty : $" {className}{(methodName == null ? string.Empty : "." + methodName)}:";
            return $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{severity}] ({threadId}){caller} {text}";
        }
    }
}
