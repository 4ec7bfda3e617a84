using System;
using System.IO;

namespace Taldevia.PCL.Core.Utils
{
    /// <summary>A class representing an IO exception resulting from file format exceptions.</summary>
    /// <seealso cref="System.IO.IOException" />
    internal class FileFormatException : IOException
    {
        /// <summary>Initializes a new instance of the <see cref="FileFormatException"/> class.</summary>
        /// <param name="sourceUri">The <see cref="Uri"/> describing the file format problem.</param>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The exception that is the cause of the current exception.</param>
        public FileFormatException(Uri sourceUri, string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Initializes a new instance of the <see cref="FileFormatException"/> class.</summary>
        /// <param name="sourceUri">The <see cref="Uri"/> describing the file format problem.</param>
        /// <param name="message">The message that describes the error.</param>
        public FileFormatException(Uri sourceUri, string message)
            : base(message)
        {
        }
    }
}
