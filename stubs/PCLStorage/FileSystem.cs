// Replacement for PCLStorage, which no registry serves: only the members the Z1 library calls,
// written from how it calls them, doing real file I/O through System.IO.
using System.IO;
using System.Threading.Tasks;

namespace PCLStorage
{
    public enum CreationCollisionOption
    {
        ReplaceExisting
    }

    public enum FileAccess
    {
        Read,
        ReadAndWrite
    }

    public interface IFile
    {
        string Path { get; }

        Task<Stream> OpenAsync(FileAccess fileAccess);
    }

    public interface IFolder
    {
        Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option);
    }

    public class FileSystem
    {
        public static FileSystem Current { get; } = new FileSystem();

        public Task<IFolder> GetFolderFromPathAsync(string path)
        {
            IFolder folder = Directory.Exists(path) ? new FileSystemFolder(path) : null;
            return Task.FromResult(folder);
        }

        public Task<IFile> GetFileFromPathAsync(string path)
        {
            IFile file = File.Exists(path) ? new FileSystemFile(path) : null;
            return Task.FromResult(file);
        }
    }

    class FileSystemFolder : IFolder
    {
        private string path;

        public FileSystemFolder(string path)
        {
            this.path = path;
        }

        public Task<IFile> CreateFileAsync(string desiredName, CreationCollisionOption option)
        {
            string filePath = System.IO.Path.Combine(this.path, desiredName);
            // The option is never read. File.Create always truncates an existing file, which is
            // what ReplaceExisting, the enum's only member, asks of PCLStorage.
            File.Create(filePath).Dispose();
            IFile file = new FileSystemFile(filePath);
            return Task.FromResult(file);
        }
    }

    class FileSystemFile : IFile
    {
        public FileSystemFile(string path)
        {
            this.Path = path;
        }

        public string Path { get; }

        public Task<Stream> OpenAsync(FileAccess fileAccess)
        {
            Stream stream = fileAccess == FileAccess.Read
                ? File.OpenRead(this.Path)
                : File.Open(this.Path, FileMode.Open, System.IO.FileAccess.ReadWrite);
            return Task.FromResult(stream);
        }
    }
}
