// Stand-in for ComponentOne C1Zip (C1.C1Zip.C1ZipFile, C1ZipEntryCollection). A plain stand-in
// written for this project from its callers, working on SharpZipLib: Create makes an empty zip
// file, Open names the zip file to add to, Password (when set) encrypts the entries added after
// it (traditional PKWARE encryption, which Windows Explorer and 7-Zip open), Entries.Add puts a
// file into the zip under its file name, Close ends the work. Each Add is written at once.
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace C1.C1Zip
{
    public class C1ZipFile
    {
        /// <summary>The zip file worked on, or null before Create or Open.</summary>
        private string _fileName;

        public C1ZipFile()
        {
            Entries = new C1ZipEntryCollection(this);
        }

        /// <summary>Password of the entries added from now on; null or empty for none.</summary>
        public string Password { get; set; }

        /// <summary>The entries of the zip file.</summary>
        public C1ZipEntryCollection Entries { get; }

        /// <summary>Makes an empty zip file (replacing any file of that name) and works on it.</summary>
        public void Create(string fileName)
        {
            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            using (var zip = new ZipOutputStream(stream))
            {
                zip.Finish();
            }
            _fileName = fileName;
        }

        /// <summary>Works on an existing zip file.</summary>
        public void Open(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>Ends the work on the zip file; every entry has been written already.</summary>
        public void Close()
        {
            _fileName = null;
        }

        internal void AddFile(string sourceFile, string entryName)
        {
            using (var zip = new ZipFile(_fileName))
            {
                if (!string.IsNullOrEmpty(Password))
                    zip.Password = Password;
                zip.BeginUpdate();
                var entry = new ZipEntry(ZipEntry.CleanName(entryName))
                {
                    DateTime = File.GetLastWriteTime(sourceFile),
                    CompressionMethod = CompressionMethod.Deflated,
                };
                zip.Add(new SharedFileSource(sourceFile), entry);
                zip.CommitUpdate();
            }
        }

        /// <summary>Reads a file that another program (such as an open database) may hold open.</summary>
        private sealed class SharedFileSource : IStaticDataSource
        {
            private readonly string _path;

            public SharedFileSource(string path)
            {
                _path = path;
            }

            public Stream GetSource()
            {
                return new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            }
        }
    }

    /// <summary>The entries of a C1ZipFile.</summary>
    public class C1ZipEntryCollection
    {
        private readonly C1ZipFile _owner;

        internal C1ZipEntryCollection(C1ZipFile owner)
        {
            _owner = owner;
        }

        /// <summary>Adds a file to the zip under its file name (without its folder).</summary>
        public void Add(string fileName)
        {
            _owner.AddFile(fileName, Path.GetFileName(fileName));
        }
    }
}
