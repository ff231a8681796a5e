// Stand-in for SharePoint's lists: fields, content types, items and views, in memory.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.SharePoint
{
    public enum SPBaseType { GenericList = 0, DocumentLibrary = 1 }

    public enum SPListTemplateType { GenericList = 100, DocumentLibrary = 101 }

    public enum SPFieldType { Text = 2, Note = 3, DateTime = 4, Currency = 10, Computed = 12, File = 18, Attachments = 19, User = 20 }

    /// <summary>
    /// Stand-in: the objects of a collection, whose indexers throw ArgumentException for what is
    /// missing.
    /// </summary>
    public class SPBaseCollection<T> : List<T> where T : class
    {
        internal T Get(Predicate<T> match, object key)
        {
            T item = Find(match);
            if (item == null)
                throw new ArgumentException(typeof(T).Name + " not found: " + key);
            return item;
        }
    }

    public class SPListCollection : SPBaseCollection<SPList>
    {
        readonly SPWeb web;

        internal SPListCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPList this[string title]
        {
            get { return Get(delegate(SPList l) { return string.Compare(l.Title, title, true) == 0; }, title); }
        }

        public SPList this[Guid id]
        {
            get { return Get(delegate(SPList l) { return l.ID == id; }, id); }
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            SPList list = new SPList(web, title, templateType == SPListTemplateType.DocumentLibrary ? SPBaseType.DocumentLibrary : SPBaseType.GenericList);
            Add(list);
            return list.ID;
        }
    }

    public class SPList : ISecurableObject
    {
        internal SPList(SPWeb web, string title, SPBaseType baseType)
        {
            ParentWeb = web;
            Title = title;
            BaseType = baseType;
            ID = Guid.NewGuid();
            Fields = new SPFieldCollection();
            Fields.Add(new SPField(new Guid("fa564e0f-0c70-4ab9-b863-0177e6ddd247"), "Title", "Title", SPFieldType.Text, false));
            Fields.Add(new SPField(new Guid("8553196d-ec8d-4564-9861-3dbe931050c8"), "FileLeafRef", "Name", SPFieldType.File, false));
            Fields.Add(new SPField(new Guid("8c06beca-0777-48f7-91c7-6da68bc07b69"), "Created", "Created", SPFieldType.DateTime, true));
            // These fields and the link columns below get a new random id in each list here,
            // whereas SharePoint gives its built-in fields the same fixed id in every list.
            Fields.Add(new SPField(Guid.NewGuid(), "Modified", "Modified", SPFieldType.DateTime, true));
            Fields.Add(new SPField(Guid.NewGuid(), "Author", "Created By", SPFieldType.User, true));
            Fields.Add(new SPField(Guid.NewGuid(), "Editor", "Modified By", SPFieldType.User, true));
            foreach (string computed in new string[] { "LinkTitle", "LinkTitleNoMenu", "LinkFilename", "LinkFilenameNoMenu" })
            {
                Fields.Add(new SPField(Guid.NewGuid(), computed, computed.StartsWith("LinkTitle") ? "Title" : "Name", SPFieldType.Computed, true));
            }
            ContentTypes = new SPContentTypeCollection(this);
            Items = new SPListItemCollection(this);
            Views = new SPViewCollection();
            RoleAssignments = new SPRoleAssignmentCollection();
            SPFolder parent = web.RootFolder;
            if (baseType == SPBaseType.GenericList)
                parent = parent.SubFolders.Find("Lists") ?? parent.SubFolders.Add("Lists");
            RootFolder = parent.SubFolders.Add(title);
            if (baseType == SPBaseType.DocumentLibrary)
                RootFolder.SubFolders.Add("Forms");
        }

        public Guid ID { get; private set; }
        public string Title { get; private set; }
        public SPBaseType BaseType { get; private set; }
        public SPWeb ParentWeb { get; private set; }
        public SPFolder RootFolder { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        public SPContentTypeCollection ContentTypes { get; private set; }
        public SPListItemCollection Items { get; private set; }
        public SPViewCollection Views { get; private set; }
        public SPRoleAssignmentCollection RoleAssignments { get; private set; }

        public SPView DefaultView
        {
            get { return Views.Find(delegate(SPView v) { return v.DefaultView; }); }
        }

        public SPListItem GetItemById(int id)
        {
            return Items.Get(delegate(SPListItem i) { return i.ID == id; }, id);
        }

        /// <summary>
        /// Answers for the current user from the list's role assignments: the user, or a group
        /// holding the user.
        /// </summary>
        public bool DoesUserHavePermissions(SPBasePermissions permissionMask)
        {
            // IsSiteAdmin is not consulted and a new list starts with no role assignments, unlike
            // SharePoint, where site collection administrators hold every right and a new list
            // inherits its web's permissions.
            SPUser user = ParentWeb.CurrentUser;
            if (user.IsSystem)
                return true;
            SPBasePermissions granted = SPBasePermissions.EmptyMask;
            foreach (SPRoleAssignment assignment in RoleAssignments)
            {
                if (assignment.Member.Holds(user))
                    granted |= assignment.Permissions;
            }
            return (granted & permissionMask) == permissionMask;
        }
    }

    public class SPField
    {
        internal SPField(Guid id, string internalName, string title, SPFieldType type, bool readOnly)
        {
            Id = id;
            InternalName = internalName;
            Title = title;
            Type = type;
            ReadOnlyField = readOnly;
        }

        public Guid Id { get; private set; }
        public string InternalName { get; private set; }
        public string Title { get; private set; }
        public SPFieldType Type { get; private set; }
        public bool ReadOnlyField { get; set; }
        public bool Hidden { get; set; }
    }

    public class SPFieldCollection : SPBaseCollection<SPField>
    {
        public SPField this[Guid id]
        {
            get { return Get(delegate(SPField f) { return f.Id == id; }, id); }
        }

        public SPField GetFieldByInternalName(string internalName)
        {
            return Get(delegate(SPField f) { return f.InternalName == internalName; }, internalName);
        }

        /// <summary>
        /// Adds a field and answers its internal name, the display name with spaces as _x0020_.
        /// </summary>
        public string Add(string displayName, SPFieldType type, bool required)
        {
            // Only spaces are encoded and the required flag is ignored, whereas SharePoint also
            // encodes other special characters, shortens long internal names and marks the field
            // required.
            string internalName = displayName.Replace(" ", "_x0020_");
            Add(new SPField(Guid.NewGuid(), internalName, displayName, type, false));
            return internalName;
        }
    }

    public class SPContentTypeId
    {
        readonly string id;

        public SPContentTypeId(string id)
        {
            if (id == null || !System.Text.RegularExpressions.Regex.IsMatch(id, "^0x[0-9A-Fa-f]+$"))
                throw new ArgumentException("Not a content type id: " + id);
            this.id = id;
        }

        public override string ToString()
        {
            return id;
        }
    }

    public class SPContentType
    {
        public SPContentType(SPContentTypeId contentTypeId, SPContentTypeCollection contentTypes, string name)
        {
            Id = contentTypeId;
            ParentList = contentTypes.List;
            Name = name;
            FieldLinks = new SPFieldLinkCollection();
        }

        public SPContentTypeId Id { get; private set; }
        public string Name { get; private set; }
        public SPList ParentList { get; private set; }
        public SPFieldLinkCollection FieldLinks { get; private set; }

        /// <summary>
        /// The list's fields that the content type links, in link order.
        /// </summary>
        public SPFieldCollection Fields
        {
            get
            {
                SPFieldCollection fields = new SPFieldCollection();
                foreach (SPFieldLink link in FieldLinks)
                {
                    fields.Add(ParentList.Fields[link.Id]);
                }
                return fields;
            }
        }
    }

    public class SPContentTypeCollection : List<SPContentType>
    {
        internal readonly SPList List;

        internal SPContentTypeCollection(SPList list)
        {
            List = list;
        }

        /// <summary>
        /// Null when the list has no content type with that id.
        /// </summary>
        public SPContentType this[SPContentTypeId id]
        {
            get { return Find(delegate(SPContentType c) { return string.Compare(c.Id.ToString(), id.ToString(), true) == 0; }); }
        }

        public new SPContentType Add(SPContentType contentType)
        {
            base.Add(contentType);
            return contentType;
        }
    }

    public class SPFieldLink
    {
        public SPFieldLink(SPField field)
        {
            Id = field.Id;
        }

        public Guid Id { get; private set; }
    }

    public class SPFieldLinkCollection : List<SPFieldLink>
    {
    }

    public class SPListItemCollection : SPBaseCollection<SPListItem>
    {
        readonly SPList list;
        int lastId;

        internal SPListItemCollection(SPList list)
        {
            this.list = list;
        }

        /// <summary>
        /// A new item, which joins the list on its first Update.
        /// </summary>
        public SPListItem Add()
        {
            return new SPListItem(list);
        }

        internal void Save(SPListItem item)
        {
            if (item.ID == 0)
            {
                item.ID = ++lastId;
                base.Add(item);
            }
        }
    }

    public class SPListItem
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SPListItem(SPList list)
        {
            ParentList = list;
            Workflows = new Microsoft.SharePoint.Workflow.SPWorkflowCollection();
        }

        public int ID { get; internal set; }
        public SPList ParentList { get; private set; }
        public Microsoft.SharePoint.Workflow.SPWorkflowCollection Workflows { get; private set; }

        /// <summary>
        /// Values by internal name; the link columns show the Title and the file name.
        /// </summary>
        public object this[string internalName]
        {
            get
            {
                // Any name is read or written here, unknown ones giving null, unlike SharePoint,
                // which throws ArgumentException for a name that is not a field of the list.
                if (internalName.StartsWith("LinkTitle"))
                    internalName = "Title";
                if (internalName.StartsWith("LinkFilename"))
                    internalName = "FileLeafRef";
                object value;
                return values.TryGetValue(internalName, out value) ? value : null;
            }
            set { values[internalName] = value; }
        }

        /// <summary>
        /// The type named by the ContentTypeId value; null on a new item without one.
        /// </summary>
        public SPContentType ContentType
        {
            get
            {
                object id = this["ContentTypeId"];
                return id == null ? null : ParentList.ContentTypes[new SPContentTypeId(id.ToString())];
            }
        }

        public void Update()
        {
            string user = ParentList.ParentWeb.CurrentUser.LoginName;
            if (ID == 0)
            {
                this["Created"] = DateTime.Now;
                // Author and Editor hold the bare login name, whereas SharePoint stores user
                // fields as a lookup value of the user's id and name.
                this["Author"] = user;
            }
            this["Modified"] = DateTime.Now;
            this["Editor"] = user;
            ParentList.Items.Save(this);
        }
    }

    public class SPView
    {
        internal SPView(string title, string type, bool defaultView)
        {
            ID = Guid.NewGuid();
            Title = title;
            Type = type;
            DefaultView = defaultView;
            ViewFields = new SPViewFieldCollection();
        }

        public Guid ID { get; private set; }
        public string Title { get; private set; }
        /// <summary>
        /// "HTML" or "GRID".
        /// </summary>
        public string Type { get; private set; }
        public bool DefaultView { get; internal set; }
        public SPViewFieldCollection ViewFields { get; private set; }
    }

    public class SPViewFieldCollection : List<string>
    {
    }

    public class SPViewCollection : SPBaseCollection<SPView>
    {
        public enum SPViewType { Html, Grid }

        public SPView this[Guid id]
        {
            get { return Get(delegate(SPView v) { return v.ID == id; }, id); }
        }

        public SPView Add(string strViewName, StringCollection strCollViewFields, string strQuery, uint iRowLimit, bool bPaged, bool bMakeViewDefault, SPViewType type, bool bPersonalView)
        {
            // The query, row limit, paging and personal arguments are ignored, so a view here only
            // holds its fields, unlike SharePoint, which filters, sorts and pages by them.
            if (bMakeViewDefault)
                ForEach(delegate(SPView v) { v.DefaultView = false; });
            SPView view = new SPView(strViewName, type == SPViewType.Grid ? "GRID" : "HTML", bMakeViewDefault || Count == 0);
            foreach (string field in strCollViewFields)
            {
                view.ViewFields.Add(field);
            }
            Add(view);
            return view;
        }
    }
}
