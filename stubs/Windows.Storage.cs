// Stand-in for the Windows Runtime's Windows.Storage, which does not run on these machines: the
// app's local folder is a real folder, LocalState under the app's base directory, made when first
// needed, and its files are plain files that System.IO creates and appends to.
using System;
using System.IO;
using Windows.Foundation;

namespace Windows.Storage
{
    public enum CreationCollisionOption
    {
        OpenIfExists,
    }

    public sealed class ApplicationData
    {
        static readonly ApplicationData current = new ApplicationData();

        public static ApplicationData Current
        {
            get
            {
                return current;
            }
        }

        public StorageFolder LocalFolder
        {
            get
            {
                return new StorageFolder(Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "LocalState")).FullName);
            }
        }
    }

    public sealed class StorageFolder
    {
        readonly string path;

        internal StorageFolder(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// Creates the file in this folder, or opens the one that is there (the one option there is).
        /// </summary>
        public AsyncOperation<StorageFile> CreateFileAsync(string desiredName, CreationCollisionOption options)
        {
            string filePath = Path.Combine(path, desiredName);
            return new AsyncOperation<StorageFile>(() =>
            {
                new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write).Dispose();
                return new StorageFile(filePath);
            });
        }
    }

    public sealed class StorageFile
    {
        internal StorageFile(string path)
        {
            Path = path;
        }

        internal string Path { get; private set; }
    }

    public static class FileIO
    {
        public static AsyncAction AppendTextAsync(StorageFile file, string contents)
        {
            return new AsyncAction(() => File.AppendAllText(file.Path, contents));
        }
    }
}
