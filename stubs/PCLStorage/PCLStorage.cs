// Stand-in for the PCLStorage package, which cannot be had here: the members that Taldevia calls,
// done with System.IO. Failures come back as faulted tasks, as the callers expect.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption
    {
        ReplaceExisting,
        OpenIfExists
    }

    public enum FileAccess
    {
        ReadAndWrite
    }

    public enum ExistenceCheckResult
    {
        NotFound,
        FileExists,
        FolderExists
    }

    public static class PortablePath
    {
        public static readonly char DirectorySeparatorChar = Path.DirectorySeparatorChar;
    }

    public interface IFileSystem
    {
        /// <summary>Null when the folder does not exist.</summary>
        Task<IFolder> GetFolderFromPathAsync(string path);
    }

    public interface IFolder
    {
        string Path { get; }

        Task<IFile> GetFileAsync(string name);

        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);

        Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option);

        Task<ExistenceCheckResult> CheckExistsAsync(string name);
    }

    public interface IFile
    {
        string Path { get; }

        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public static class FileSystem
    {
        public static IFileSystem Current { get; } = new LocalFileSystem();

        sealed class LocalFileSystem : IFileSystem
        {
            public Task<IFolder> GetFolderFromPathAsync(string path)
            {
                return Task.FromResult<IFolder>(Directory.Exists(path) ? new LocalFolder(path) : null);
            }
        }

        sealed class LocalFolder : IFolder
        {
            public LocalFolder(string path)
            {
                Path = path;
            }

            public string Path { get; }

            public Task<IFile> GetFileAsync(string name)
            {
                var path = System.IO.Path.Combine(Path, name);
                return File.Exists(path)
                    ? Task.FromResult<IFile>(new LocalFile(path))
                    : Task.FromException<IFile>(new Exceptions.FileNotFoundException("File not found: " + path));
            }

            public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
            {
                return Run<IFile>(() =>
                {
                    var path = System.IO.Path.Combine(Path, desiredName);
                    using (new FileStream(path, option == CreationCollisionOption.ReplaceExisting ? FileMode.Create : FileMode.OpenOrCreate))
                    {
                    }
                    return new LocalFile(path);
                });
            }

            /// <summary>
            /// The collision option is ignored in this stub: Directory.CreateDirectory opens a
            /// folder that already exists, so ReplaceExisting keeps the old folder and its
            /// contents, unlike PCLStorage, which deletes the folder and creates it again for that
            /// option.
            /// </summary>
            public Task<IFolder> CreateFolderAsync(string desiredName, CreationCollisionOption option)
            {
                return Run<IFolder>(() => new LocalFolder(Directory.CreateDirectory(System.IO.Path.Combine(Path, desiredName)).FullName));
            }

            public Task<ExistenceCheckResult> CheckExistsAsync(string name)
            {
                var path = System.IO.Path.Combine(Path, name);
                return Task.FromResult(File.Exists(path) ? ExistenceCheckResult.FileExists
                    : Directory.Exists(path) ? ExistenceCheckResult.FolderExists : ExistenceCheckResult.NotFound);
            }
        }

        sealed class LocalFile : IFile
        {
            public LocalFile(string path)
            {
                Path = path;
            }

            public string Path { get; }

            public Task<Stream> OpenAsync(FileAccess fileAccess)
            {
                return Run<Stream>(() => new FileStream(Path, FileMode.Open, System.IO.FileAccess.ReadWrite));
            }
        }

        static Task<T> Run<T>(System.Func<T> action)
        {
            try
            {
                return Task.FromResult(action());
            }
            catch (System.Exception ex)
            {
                return Task.FromException<T>(ex);
            }
        }
    }
}

namespace PCLStorage.Exceptions
{
    public class FileNotFoundException : System.IO.FileNotFoundException
    {
        public FileNotFoundException(string message)
            : base(message)
        {
        }
    }
}
