/*
 * Writes log lines to a file in the same format as the console lines. One lock covers both the
 * lazy open and every write, so lines from different threads never interleave and the file is
 * opened at most once.
 */
using System;
using System.IO;
using PCLStorage;

namespace Taldevia.PCL.Core.Logging
{
    /// <summary>
    /// Appends log messages to "&lt;executable&gt;.Taldevia.log" in the platform's temp folder. The
    /// file is opened on the first message.
    /// </summary>
    internal sealed class FileListener : ILogListener
    {
        private readonly object _lock = new object();
        private StreamWriter _writer;

        public FileListener(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Flush()
        {
            lock (_lock)
                _writer?.Flush();
        }

        public void OnLogMessage(SeverityLevel severity, int threadId, string text, string className = null, string methodName = null, string srcFilePath = null, int srcLineNo = 0)
        {
            lock (_lock)
            {
                if (_writer == null)
                {
                    // The open blocks on each async call with Result, so the first message waits
                    // for the folder, file and stream.
                    var folder = FileSystem.Current.GetFolderFromPathAsync(OsSpecificGlobal.Instance.GetTempFolder()).Result;
                    var file = folder.CreateFileAsync(OsSpecificGlobal.Instance.GetExecutableName() + ".Taldevia.log",
                        CreationCollisionOption.OpenIfExists).Result;
                    var stream = file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite).Result;
                    // Seeking to the end keeps earlier runs' lines and appends new ones after
                    // them.
                    stream.Seek(0, SeekOrigin.End);
                    // AutoFlush pushes each line to the stream as it is written.
                    _writer = new StreamWriter(stream) { AutoFlush = true };
                }
                // The caller is passed unconditionally here, so file lines name class and method
                // whenever the logger supplies them.
                _writer.WriteLine(ConsoleListener.Format(severity, threadId, text, className, methodName));
            }
        }
    }
}
