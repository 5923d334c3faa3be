/*
 * Exercises FileManager, which keeps one serialised string per entity id in isolated storage, in
 * the folder that Cleanup clears: RapidRepository plus the type's full name. The argument tests
 * expect ArgumentException for a null type, a Guid.Empty id, or null or empty content. The
 * integration tests write with Save, then read back with GetFile, Exists and LoadFiles, or remove
 * with Delete. A fresh FileManager is made before each test, and Cleanup removes the FakeEntity
 * folder afterwards, so each test starts with no stored files; the file-count test relies on that.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Microsoft.Silverlight.Testing;
using RapidRepository;
using RapidRepository.Database;

namespace RapidRepository.Tests.Tests.Database
{
    [TestClass]
    public class FileManagerTests : SilverlightTest
    {
        private FileManager fileManager;

        [TestInitialize]
        public void Initialise()
        {
            fileManager = new FileManager();
        }

        [TestCleanup]
        public void Cleanup()
        {
            // The folder name uses the namespace-qualified type name, so only FakeEntity's files
            // are removed here.
            string path = Path.Combine("RapidRepository", typeof (FakeEntity).FullName);
            using (IsolatedStorageFile storageFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storageFile.DirectoryExists(path))
                {
                    // Path.GetFileName("*") yields "*", so this lists every file in the folder;
                    // each one is deleted by its folder-relative path.
                    string[] fileNames = storageFile.GetFileNames(path + "/" + Path.GetFileName("*"));
                    foreach (string filename in fileNames)
                    {
                        storageFile.DeleteFile(path + "/" + filename);
                    }
                }
            }

            // Files are removed first, because an isolated storage directory can only be deleted
            // once it is empty.
            using (IsolatedStorageFile storageFile = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (storageFile.DirectoryExists(path))
                {
                    storageFile.DeleteDirectory(path);
                    // The parent is removed after its child folder, and only when no folder of
                    // another type (a view's, or the app's) is still inside it.
                    if (storageFile.GetDirectoryNames("RapidRepository/*").Length == 0)
                    {
                        storageFile.DeleteDirectory("RapidRepository");
                    }
                }
            }

            
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Save_NullType_ThrowsException()
        {
            fileManager.Save(null, Guid.NewGuid(), "test");
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Save_EmptyEntityId_ThrowsException()
        {
            // Guid.Empty is refused as an id, so no file can be keyed by the empty Guid.
            fileManager.Save(typeof(FakeEntity), Guid.Empty, "test");
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Save_NullSerialisedObject_ThrowsException()
        {
            fileManager.Save(typeof(FakeEntity), Guid.NewGuid(), null);
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Save_EmptySerialisedObject_ThrowsException()
        {
            // An empty string is rejected just as null is, so Save never writes a file with no
            // content.
            fileManager.Save(typeof(FakeEntity), Guid.NewGuid(), string.Empty);
        }

        [TestMethod]
        public void Save_IntegrationTest_FileSaved()
        {
            Guid id = Guid.NewGuid();
            const string serialisedObject = "Test";
            fileManager.Save(typeof (FakeEntity), id, serialisedObject);
            // Reading back by type argument and id shows that Save and GetFile agree on where the
            // file lives; only a non-null result is checked, not the content.
            string file = fileManager.GetFile<FakeEntity>(id);

            Assert.IsNotNull(file);
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Delete_NullType_ThrowsException()
        {
            // Delete applies the same null-type check as Save.
            fileManager.Delete(null, Guid.NewGuid());
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Delete_EmptyEntityId_ThrowsException()
        {
            fileManager.Delete(typeof(FakeEntity), Guid.Empty);
        }

        [TestMethod]
        [ExpectedException(typeof(IsolatedStorageException))]
        public void Delete_IntegrationTest_FileDelete()
        {
            Guid id = Guid.NewGuid();
            const string serialisedObject = "Test";
            fileManager.Save(typeof(FakeEntity), id, serialisedObject);
            string file = fileManager.GetFile<FakeEntity>(id);

            Assert.IsNotNull(file);

            // After the delete, reading the same id must throw IsolatedStorageException, which the
            // ExpectedException attribute waits for; the earlier assert shows the file existed, so
            // the throw follows from the deletion.
            fileManager.Delete(typeof(FakeEntity), id);

            fileManager.GetFile<FakeEntity>(id);
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void Exists_EmptyEntityId_ThrowsException()
        {
            // Exists rejects Guid.Empty, just as Save and Delete do.
            fileManager.Exists<FakeEntity>(Guid.Empty);
        }

        [TestMethod]
        public void Exists_DirectoryDoesNotExist_ReturnsFalse()
        {
            // Cleanup removed the folder after the previous test, so it is absent here and Exists
            // must return false rather than throw.
            Assert.IsFalse(fileManager.Exists<FakeEntity>(Guid.NewGuid()));
        }

        [TestMethod]
        public void Exists_DirectoryExists_FileDoesNotExist_ReturnsFalse()
        {
            Guid id = Guid.NewGuid();
            FileManager fm = new FileManager();
            // Saving one entity creates the type's folder; the lookup then uses a different fresh
            // Guid, so the folder exists but that file does not.
            fm.Save(typeof(FakeEntity), id, "Test");

            Assert.IsFalse(fm.Exists<FakeEntity>(Guid.NewGuid()));
        }

        [TestMethod]
        public void Exists_DirectoryExists_FileExists_ReturnsTrue()
        {
            Guid id = Guid.NewGuid();
            fileManager.Save(typeof(FakeEntity), id, "Test");

            Assert.IsTrue(fileManager.Exists<FakeEntity>(id));
        }

        [TestMethod]
        [ExpectedException(typeof(ArgumentException))]
        public void GetFile_EmptyEntityId_ThrowsException()
        {
            // GetFile also refuses Guid.Empty as an id.
            fileManager.GetFile<FakeEntity>(Guid.Empty);
        }

        [TestMethod]
        public void LoadFiles_DirectoryDoesNotExist_ReturnsEmptyStringArray()
        {
            // With no folder, LoadFiles returns an empty array rather than null, so callers can
            // loop over it without a check.
            string[] results = fileManager.LoadFiles<FakeEntity>();

            Assert.IsNotNull(results);
            Assert.AreEqual(0, results.Length);
        }

        [TestMethod]
        public void LoadFiles_DirectoryExists_HasFiles_ReturnsFileContents()
        {
            const string test1 = "Test1";
            const string test2 = "Test2";

            fileManager.Save(typeof(FakeEntity), Guid.NewGuid(), test1);
            fileManager.Save(typeof(FakeEntity), Guid.NewGuid(), test2);

            string[] results = fileManager.LoadFiles<FakeEntity>();

            Assert.IsNotNull(results);
            // Exactly two results are expected because Cleanup emptied the folder; a file left
            // behind by an earlier test would break the count.
            Assert.AreEqual(2, results.Length);
            // The store lists files in no set order, so the contents are sorted before they are
            // checked. Contains allows extra text around the saved string.
            Array.Sort(results, StringComparer.Ordinal);
            // Ordinal order puts "Test1" before "Test2" because '1' (0x31) sorts below '2' (0x32),
            // provided any text around them is the same in both files.
            Assert.IsTrue(results[0].Contains(test1));
            Assert.IsTrue(results[1].Contains(test2));
        }
    }
}
