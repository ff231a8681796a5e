// Stand-in for SharePoint's folders and files: a tree of in-memory folders under the web's root
// folder, each file a byte array.
using System;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.SharePoint
{
    public class SPFolder
    {
        readonly SPFolder parent;

        internal SPFolder(SPWeb web, SPFolder parent, string name)
        {
            this.parent = parent;
            Name = name;
            UniqueId = Guid.NewGuid();
            Files = new SPFileCollection(this);
            SubFolders = new SPFolderCollection(web, this);
        }

        public string Name { get; private set; }
        public Guid UniqueId { get; private set; }
        public SPFileCollection Files { get; private set; }
        public SPFolderCollection SubFolders { get; private set; }

        /// <summary>
        /// Web-relative, without a leading slash, e.g. "Lists/Employees".
        /// </summary>
        public string Url
        {
            get { return parent == null || parent.parent == null ? Name : parent.Url + "/" + Name; }
        }

        public void Update()
        {
        }

        internal SPFolder Find(Guid uniqueId)
        {
            if (UniqueId == uniqueId)
                return this;
            foreach (SPFolder folder in SubFolders)
            {
                SPFolder found = folder.Find(uniqueId);
                if (found != null)
                    return found;
            }
            return null;
        }
    }

    public class SPFolderCollection : List<SPFolder>
    {
        readonly SPWeb web;
        readonly SPFolder parent;

        internal SPFolderCollection(SPWeb web, SPFolder parent)
        {
            this.web = web;
            this.parent = parent;
        }

        public SPFolder this[string name]
        {
            get
            {
                SPFolder folder = Find(name);
                if (folder == null)
                    throw new ArgumentException("No folder " + name);
                return folder;
            }
        }

        public SPFolder Add(string name)
        {
            SPFolder folder = new SPFolder(web, parent, name);
            Add(folder);
            return folder;
        }

        internal SPFolder Find(string name)
        {
            return Find(delegate(SPFolder f) { return string.Compare(f.Name, name, true) == 0; });
        }
    }

    public class SPFile
    {
        readonly SPFolder folder;
        internal byte[] Content;

        internal SPFile(SPFolder folder, string name)
        {
            this.folder = folder;
            Name = name;
        }

        public string Name { get; private set; }
        public bool Exists { get { return folder != null && folder.Files.Contains(this); } }

        public byte[] OpenBinary()
        {
            return (byte[])Content.Clone();
        }

        public Stream OpenBinaryStream()
        {
            return new MemoryStream(Content, false);
        }

        public void Delete()
        {
            folder.Files.Remove(this);
        }
    }

    public class SPFileCollection : List<SPFile>
    {
        readonly SPFolder folder;

        internal SPFileCollection(SPFolder folder)
        {
            this.folder = folder;
        }

        public SPFile this[string name]
        {
            get
            {
                SPFile file = Find(name);
                if (file == null)
                    throw new ArgumentException("No file " + name);
                return file;
            }
        }

        public SPFile Add(string name, byte[] content)
        {
            SPFile file = Find(name);
            if (file == null)
            {
                file = new SPFile(folder, name);
                Add(file);
            }
            file.Content = content;
            return file;
        }

        /// <summary>
        /// Stores the whole stream, from its start.
        /// </summary>
        public SPFile Add(string name, Stream stream, bool overwrite)
        {
            if (!overwrite && Find(name) != null)
                throw new SPException("File " + name + " exists");
            MemoryStream copy = new MemoryStream();
            if (stream.CanSeek)
                stream.Position = 0;
            stream.CopyTo(copy);
            return Add(name, copy.ToArray());
        }

        internal SPFile Find(string name)
        {
            return Find(delegate(SPFile f) { return string.Compare(f.Name, name, true) == 0; });
        }
    }
}
