// Stand-in for Windows.Storage and Windows.Storage.Streams, which this machine lacks: folders are
// plain paths, and a buffer is a byte array.
using System;
using System.IO;
using Windows.ApplicationModel;

namespace Windows.Storage
{
    public sealed class StorageFolder
    {
        internal StorageFolder(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public sealed class ApplicationData
    {
        private ApplicationData()
        {
        }

        public static ApplicationData Current { get; } = new ApplicationData();

        /// <summary>A folder of this program's under the user's local application data, created.</summary>
        public StorageFolder LocalFolder
        {
            get
            {
                string local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
                return new StorageFolder(Directory.CreateDirectory(Path.Combine(local, Package.Current.DisplayName)).FullName);
            }
        }

        /// <summary>The system temp folder.</summary>
        public StorageFolder TemporaryFolder
        {
            get { return new StorageFolder(Path.GetTempPath()); }
        }
    }
}

namespace Windows.Storage.Streams
{
    public interface IBuffer
    {
        uint Length { get; }
    }

    internal sealed class ByteBuffer : IBuffer
    {
        internal readonly byte[] Bytes;

        internal ByteBuffer(byte[] bytes)
        {
            Bytes = bytes;
        }

        public uint Length
        {
            get { return (uint)Bytes.Length; }
        }
    }

    public sealed class DataReader
    {
        private readonly byte[] _bytes;
        private int _position;

        private DataReader(byte[] bytes)
        {
            _bytes = bytes;
        }

        public static DataReader FromBuffer(IBuffer buffer)
        {
            // Only a ByteBuffer made by these stubs is accepted: any other IBuffer fails the cast
            // with InvalidCastException, whereas Windows reads any IBuffer.
            return new DataReader(((ByteBuffer)buffer).Bytes);
        }

        public void ReadBytes(byte[] value)
        {
            Array.Copy(_bytes, _position, value, 0, value.Length);
            _position += value.Length;
        }
    }
}
