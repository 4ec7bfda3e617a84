// Stand-in for the message queue server that cannot be had here: command-line entry point.
using System;
using System.Linq;
using System.Threading;

namespace MessageQueueStub
{
    internal static class Program
    {
        /// <summary>
        /// Usage: MessageQueueServer &lt;port&gt; [token] [projectId] [queue ...]
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("Usage: MessageQueueServer <port> [token] [projectId] [queue ...]");
                return 2;
            }
            var token = args.Length > 1 ? args[1] : "token";
            var projectId = args.Length > 2 ? args[2] : null;
            var queues = args.Skip(3).ToArray();

            using (var server = new MessageQueueServer(port, token, projectId, queues))
            {
                server.Start();
                Console.WriteLine($"MessageQueueServer listening on {server.BaseUrl} (token {token}"
                    + (projectId == null ? "" : $", project {projectId} with queues [{string.Join(", ", queues)}]") + ")");

                // Runs until the process is stopped (Ctrl+C or a signal).
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
