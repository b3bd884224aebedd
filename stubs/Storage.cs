/*
 * Stand-in for Xbox Storage: the storage device is a folder on disk and each container a
 * sub-folder of it. The folder is DRARORIA_STORAGE when that variable is set, else DraroRia in the
 * user's local application data. The selector and the container open complete at once and call
 * their callback.
 */
using System;
using System.IO;
using System.Threading;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        readonly string root;

        StorageDevice(string root)
        {
            this.root = root;
        }

        public bool IsConnected
        {
            // Always true in this stub, while XNA reports whether the device is still attached, so
            // a removed device is never seen here.
            get { return true; }
        }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            string root = Environment.GetEnvironmentVariable("DRARORIA_STORAGE");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DraroRia");
            }
            return new CompletedResult(new StorageDevice(root), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedResult)result).Value;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(root, displayName);
            Directory.CreateDirectory(folder);
            return new CompletedResult(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedResult)result).Value;
        }

        class CompletedResult : IAsyncResult
        {
            public object Value { get; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get; } = new ManualResetEvent(true);
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }

            public CompletedResult(object value, AsyncCallback callback, object state)
            {
                Value = value;
                AsyncState = state;
                if (callback != null)
                {
                    // The callback runs inside this constructor, before Begin returns its result,
                    // unlike XNA, where the selector and the open complete later.
                    callback(this);
                }
            }
        }
    }

    public class StorageContainer : IDisposable
    {
        readonly string folder;

        internal StorageContainer(string folder)
        {
            this.folder = folder;
        }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(folder, file));
        }

        public void DeleteFile(string file)
        {
            File.Delete(Path.Combine(folder, file));
        }

        public Stream CreateFile(string file)
        {
            return File.Create(Path.Combine(folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(folder, file), mode);
        }

        /// <summary>
        /// Empty in this stub, while XNA's StorageContainer.Dispose commits what was written and
        /// closes the container.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
