namespace Taldevia.PCL.Core.Logging
{
    /// <summary>Instance logger.</summary>
    internal interface ILogListener
    {
        /// <summary>The name of the logger.</summary>
        string Name { get; }
        /// <summary>Flush when implemented.</summary>
        void Flush();
        /// <summary>Callback when log information is available.</summary>
        void OnLogMessage(SeverityLevel severity, int threadId, string text, string className=null, string methodName=null, string srcFilePath=null, int srcLineNo=0);
    }
}
