/*
 * Stores each entity as one text file in the user's isolated storage, under RapidRepository, then
 * the type's full name, then the id plus .json, and reads those files back as strings. Save
 * creates folders on demand and overwrites any existing file, so it serves both adds and updates.
 * Delete instead requires the folders to exist already. Reads report a missing type folder as an
 * empty string or an empty array rather than throwing. Every public method opens its own store and
 * holds the static lock for the whole operation, so calls from different threads run one at a
 * time.
 */
namespace RapidRepository.Database
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.IsolatedStorage;
    using RapidRepository.DbC;
    
    public class FileManager:IFileManager
    {
        /// <summary>
        /// Root folder inside the store; each entity type gets a subfolder beneath it.
        /// </summary>
        private const string rapidRepositoryDirectory = "RapidRepository";
        private const string jsonExtension = ".json";
        // Taken around every use of the store, since an eager load reads files on another thread.
        private static readonly object syncRoot = new object();

        public void Save(Type type, Guid entityId, string serialisedObject)
        {
            Contract.Requires("type", type != null);
            Contract.Requires("entityId", entityId != Guid.Empty);
            Contract.Requires("serialisedObject", !string.IsNullOrEmpty(serialisedObject));

            try
            {
                // The store is opened and disposed inside the lock, so no other FileManager call
                // touches it in the meantime.
                lock (syncRoot)
                using (var isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The base folder is created before the type folder nested inside it.
                    CreateBaseDirectoryIsNotExists(isolatedStorageFile);
                    var typeDirectoryPath = Path.Combine(rapidRepositoryDirectory, GetDirectoryPath(type));
                    CreateTypeDirectoryIfNotExists(isolatedStorageFile, typeDirectoryPath);
                    // For an entity of type MyApp.Customer this joins RapidRepository,
                    // MyApp.Customer and the id in hyphenated form plus .json with the path
                    // separator.
                    var filePath = Path.Combine(typeDirectoryPath, entityId.ToString() + jsonExtension);

                    // FileMode.Create truncates an existing file, so saving again replaces the
                    // whole content.
                    using (var isolatedStream = new IsolatedStorageFileStream(filePath, FileMode.Create, isolatedStorageFile))
                    {
                        using (var writer = new StreamWriter(isolatedStream))
                        {
                            writer.Write(serialisedObject);
                        }
                    }
                }
            }
            catch (IsolatedStorageException isolatedStorageException)
            {
                throw isolatedStorageException;
            }
        }

        public void Delete(Type type, Guid entityId)
        {
            Contract.Requires("type", type != null);
            Contract.Requires("entityId", entityId != Guid.Empty);

            try
            {
                lock (syncRoot)
                using (var isolatedStorageFile = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Unlike Save, a missing base or type folder throws InvalidOperationException
                    // instead of being created.
                    AssertRapidDatabaseExists(isolatedStorageFile);
                    var typeDirectoryPath = Path.Combine(rapidRepositoryDirectory, GetDirectoryPath(type));
                    AssertTypeDirectoryExists(type, isolatedStorageFile, typeDirectoryPath);
                    var filePath = Path.Combine(typeDirectoryPath, entityId.ToString() + jsonExtension);
                    isolatedStorageFile.DeleteFile(filePath);
                }
            }
            catch (IsolatedStorageException isolatedStorageException)
            {
                throw isolatedStorageException;
            }
        }

        public string GetFile<TEntity>(Guid fileName)
        {
            // Guid.Empty fails the contract before the store is opened.
            Contract.Requires("fileName", fileName != Guid.Empty);

            try
            {
                lock (syncRoot)
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    var typeDirectoryPath = Path.Combine(rapidRepositoryDirectory, GetDirectoryPath(typeof(TEntity)));
                    if (!store.DirectoryExists(typeDirectoryPath))
                    {
                        // A missing type folder gives an empty string, not an exception; a missing
                        // file inside an existing folder still fails when it is opened.
                        return string.Empty;
                    }

                    return GetFileContent(store, typeDirectoryPath, GetFileName(fileName));
                }
            }
            catch (IsolatedStorageException isolatedStorageException)
            {
                throw isolatedStorageException;
            }
        }

        public string[] LoadFiles<TEntity>()
        {
            try
            {
                lock (syncRoot)
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    var typeDirectoryPath = Path.Combine(rapidRepositoryDirectory, GetDirectoryPath(typeof(TEntity)));
                    if (!store.DirectoryExists(typeDirectoryPath))
                    {
                        // No folder yields an empty array, so callers can iterate without a null
                        // check.
                        return new string[] { };
                    }

                    var fileContents = new List<string>();
                    // Path.GetFileName("*") is just "*", so the pattern matches every file in the
                    // type folder; the names come back without the folder path, which
                    // GetFileContent adds again.
                    var fileNames = store.GetFileNames(typeDirectoryPath + "/" + Path.GetFileName("*"));
                    foreach (var fileName in fileNames)
                    {
                        GetFileContent(store, typeDirectoryPath, fileContents, fileName);
                    }

                    // Contents are returned in the order GetFileNames listed the names.
                    return fileContents.ToArray();
                }
            }
            catch (IsolatedStorageException isolatedStorageException)
            {
                throw isolatedStorageException;
            }
        }

        /// <summary>
        /// False when the type folder or the entity's file is missing.
        /// </summary>
        public bool Exists<TEntity>(Guid entityId)
        {
            Contract.Requires("entityId", entityId != Guid.Empty);

            lock (syncRoot)
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var typeDirectoryPath = Path.Combine(rapidRepositoryDirectory, GetDirectoryPath(typeof(TEntity)));
                // The && skips the file check when the folder is missing.
                return store.DirectoryExists(typeDirectoryPath) && store.FileExists(Path.Combine(typeDirectoryPath, GetFileName(entityId)));
            }
        }

        /// <summary>
        /// Gets the entity from isolated storage and adds it to the fileContents collection
        /// </summary>
        /// <param name="store">The store.</param>
        /// <param name="typeDirectoryPath">The type directory.</param>
        /// <param name="fileContents">The file contents.</param>
        /// <param name="fileName">Name of the file.</param>
        private static void GetFileContent(IsolatedStorageFile store, string typeDirectoryPath, List<string> fileContents, string fileName)
        {
            fileContents.Add(GetFileContent(store, typeDirectoryPath, fileName));
        }

        /// <summary>
        /// Gets the entity from isolated storage with the specified file name.
        /// </summary>
        /// <param name="store">The store in which the file is located.</param>
        /// <param name="typeDirectoryPath">The type directory containing the file.</param>
        /// <param name="fileName">Name of the file to be retrieved.</param>
        private static string GetFileContent(IsolatedStorageFile store, string typeDirectoryPath, string fileName)
        {
            var file = Path.Combine(typeDirectoryPath, fileName);
            using (var isolatedStream = new IsolatedStorageFileStream(file, FileMode.Open, store))
            {
                using (TextReader reader = new StreamReader(isolatedStream))
                {
                    // Only the first line of the file is returned, and an empty file gives null.
                    return reader.ReadLine();
                }
            }
        }

        private static string GetDirectoryPath(Type type)
        {
            // The type's FullName alone names the folder, so types with equal full names from
            // different assemblies share one folder.
            return string.Format("{0}", type.FullName);
        }

        private static string GetFileName(Guid entityId)
        {
            // Builds the same name Save builds inline, so GetFile and Exists find what Save wrote.
            return entityId.ToString() + jsonExtension;
        }

        private static void AssertRapidDatabaseExists(IsolatedStorageFile store)
        {
            // Used only by Delete; Save creates this folder instead.
            if (!store.DirectoryExists(rapidRepositoryDirectory))
            {
                throw new InvalidOperationException(string.Format("The RapidRepository directory does not exists"));
            }
        }

        private static void AssertTypeDirectoryExists(Type type, IsolatedStorageFile store, string typeDirectory)
        {
            if (!store.DirectoryExists(typeDirectory))
            {
                throw new InvalidOperationException(string.Format("The {0} directory does not exist.", type.FullName));
            }
        }

        private static void CreateTypeDirectoryIfNotExists(IsolatedStorageFile store, string typeDirectory)
        {
            // Used only by Save, after the base folder exists.
            if (!store.DirectoryExists(typeDirectory))
            {
                store.CreateDirectory(typeDirectory);
            }
        }

        private static void CreateBaseDirectoryIsNotExists(IsolatedStorageFile store)
        {
            if (!store.DirectoryExists(rapidRepositoryDirectory))
            {
                store.CreateDirectory(rapidRepositoryDirectory);
            }
        }
    }
}
