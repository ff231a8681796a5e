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

        /// <summary>
        /// Does nothing, as the in-memory folder already shows every change, unlike SharePoint,
        /// which saves the folder only on Update.
        /// </summary>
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

    /// <summary>
    /// Stand-in: folders or files, found by name whatever its case.
    /// </summary>
    public class SPNamedCollection<T> : SPBaseCollection<T> where T : class
    {
        readonly Converter<T, string> nameOf;

        internal SPNamedCollection(Converter<T, string> nameOf)
        {
            this.nameOf = nameOf;
        }

        public T this[string name]
        {
            get { return Get(Named(name), name); }
        }

        internal T Find(string name)
        {
            return Find(Named(name));
        }

        Predicate<T> Named(string name)
        {
            return delegate(T item) { return string.Compare(nameOf(item), name, true) == 0; };
        }
    }

    public class SPFolderCollection : SPNamedCollection<SPFolder>
    {
        readonly SPWeb web;
        readonly SPFolder parent;

        internal SPFolderCollection(SPWeb web, SPFolder parent)
            : base(delegate(SPFolder f) { return f.Name; })
        {
            this.web = web;
            this.parent = parent;
        }

        public SPFolder Add(string name)
        {
            SPFolder folder = new SPFolder(web, parent, name);
            Add(folder);
            return folder;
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

    public class SPFileCollection : SPNamedCollection<SPFile>
    {
        readonly SPFolder folder;

        internal SPFileCollection(SPFolder folder)
            : base(delegate(SPFile f) { return f.Name; })
        {
            this.folder = folder;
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
        /// Stores the rest of the stream, from where it stands, in place of a file of that name.
        /// </summary>
        public SPFile Add(string name, Stream stream, bool overwrite)
        {
            // The overwrite argument is ignored and an existing file of that name is always
            // replaced, unlike SharePoint, which throws when overwrite is false and the file
            // exists.
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            return Add(name, copy.ToArray());
        }
    }
}
