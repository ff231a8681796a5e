namespace Sysabex.SharePointColumnProtector.Business
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Web;
    using System.Web.Caching;
    using System.Xml;

    using Microsoft.SharePoint;
    using System.Xml.Serialization;
    using Sysabex.SharePointColumnProtector.Resources;

    /// <summary>
    /// This class contains methods for manipulating the ContentTypeCollection used to save Content Type configurations.
    /// </summary>
    public class ContentTypeManager
    {
        #region DataMembers
        /// <summary>
        /// The configuration file is kept inside the list, in the root folder or, for libraries, in
        /// the Forms folder.
        /// </summary>
        const string ContentTypeCollectionFile = "ContentTypeCollection.xml";
        readonly SPWeb web;

        /// <summary>
        /// List InstanceID
        /// </summary>
        readonly Guid listID;

        /// <summary>
        /// List
        /// </summary>
        readonly SPList list;

        /// <summary>
        /// Folder
        /// </summary>
        readonly SPFolder folder;

        /// <summary>
        /// FileUrl
        /// </summary>
        readonly string fileUrl;

        /// <summary>
        /// Content Type
        /// </summary>
        ContentType contentType;
        /// <summary>
        /// Content Type Configuration
        /// </summary>
        ContentTypeConfiguration contentTypeConfiguration;

        /// <summary>
        /// Content Type Collection
        /// </summary>
        ContentType[] contentTypeCollection;

        /// <summary>
        /// Exists or not
        /// </summary>
        readonly bool exists;

        /// <summary>
        /// CurrentCache
        /// </summary>
        Cache currentCache;

        /// <summary>
        /// Enabled
        /// </summary>
        bool enabled;

        string contentTypeConfigurationCacheKey;
        #endregion

        #region Properties
        /// <summary>
        /// Web
        /// </summary>
        private SPWeb Web
        {
            get { return this.web; }
        }

        /// <summary>
        /// List InstanceID
        /// </summary>
        private Guid ListID
        {
            get { return this.listID; }
        }

        /// <summary>
        /// List
        /// </summary>
        private SPList List
        {
            get { return this.list; }
        }

        /// <summary>
        /// Folder
        /// </summary>
        private SPFolder Folder
        {
            get { return this.folder; }
        }

        /// <summary>
        /// FileUrl
        /// </summary>
        private string FileUrl
        {
            get { return this.fileUrl; }
        }

        /// <summary>
        /// ContentTypeConfiguration's Cache Key
        /// </summary>
        private string ContentTypeConfigurationCacheKey
        {
            get
            {
                if (contentTypeConfigurationCacheKey == null)
                {
                    // The key holds the list's id, so lists with the same title on different
                    // sites keep their own cached configuration.
                    contentTypeConfigurationCacheKey = "ContentTypeConfigurationCacheKey" + ListID;
                }
                return contentTypeConfigurationCacheKey;
            }
        }

        /// <summary>
        /// Gets Content Type Collection.
        /// </summary>
        public ContentType[] ContentTypes
        {
            get
            {
                if (this.contentTypeCollection == null)
                {
                    // The array is taken once from the configuration and the names are refreshed
                    // from the live list, so renamed content types show their current name; one
                    // that the list no longer holds keeps its stored name.
                    this.contentTypeCollection = this.contentTypeConfiguration.ContentTypes;
                    // to get the lastest content type name
                    foreach (ContentType contentType in contentTypeCollection)
                    {
                        SPContentType spContentType = List.ContentTypes[new SPContentTypeId(contentType.Id)];
                        if (spContentType != null)
                            contentType.Name = spContentType.Name;
                    }
                }
                return this.contentTypeCollection;
            }
        }

        /// <summary>
        /// Content Type
        /// </summary>
        public ContentType ContentType
        {
            get { return this.contentType; }
            set { this.contentType = value; }
        }

        /// <summary>
        /// Is Content Type available.
        /// </summary>
        public bool ContentTypeAvailable
        {
            get
            {
                // Reloads the configuration each time, so an instance built while disabled or
                // without the file can still answer.
                this.LoadConfiguration();
                return this.ContentType != null && this.ContentType.Available;
            }
        }

        /// <summary>
        /// Exist?
        /// </summary>
        public bool Exists
        {
            get { return this.exists; }
        }

        /// <summary>
        /// Current Cache
        /// </summary>
        public Cache CurrentCache
        {
            get
            {
                if (currentCache == null)
                {
                    currentCache = HttpContext.Current.Cache; 
                }
                return currentCache;
            }
        }

        /// <summary>
        /// Enabled
        /// </summary>
        public bool Enabled
        {
            get { return this.enabled; }
            set
            {
                this.enabled = value;
                // Setting the value also writes it to the site property bag, so it persists for
                // the whole site.
                PropertyBagHelper.SetSCPEnabled(this.Web, this.enabled);
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        ///  Initializes a new instance of the ContentTypeManager class.
        /// </summary>
        private ContentTypeManager(SPWeb web)
        {
            this.web = web;
            // The site-wide switch is read once when the object is built.
            this.enabled = PropertyBagHelper.GetSCPEnabled(this.Web);
        }

        /// <summary>
        /// Initializes a new instance of the ContentTypeManager class with a list name.
        /// </summary>
        public ContentTypeManager(SPWeb web, string listName)
            : this(web)
        {
            this.list = this.Web.Lists[listName];
            this.listID = this.List.ID;
            this.folder = GetFolder(List);
            this.fileUrl = this.Folder.Url + "/" + ContentTypeCollectionFile;
        }

        /// <summary>
        /// Initializes a new instance of the ContentTypeManager class with a list instance id.
        /// </summary>
        /// <param name="web"></param>
        /// <param name="listID"></param>
        public ContentTypeManager(SPWeb web, Guid listID)
            : this(web)
        {
            this.listID = listID;
            this.list = this.Web.Lists[ListID];
            this.folder = GetFolder(List);
            this.fileUrl = this.Folder.Url + "/" + ContentTypeCollectionFile;
        }

        /// <summary>
        ///  Initializes a new instance of the ContentTypeManager class.
        /// </summary>
        public ContentTypeManager(SPWeb web, Guid listID, string contentTypeId)
            : this(web, listID)
        {
            SPFile file = this.Web.GetFile(this.FileUrl);
            this.exists = file.Exists;
            // When the file is missing or protection is off, no configuration is loaded and
            // ContentType stays null.
            if (!this.Exists || !this.Enabled)
                return;

            this.LoadConfiguration();
            this.ContentType = this.GetContentType(contentTypeId);
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Get comma-separated accounts from SPSecurableObject's BreakRoleInheritance
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        private static string GetString(Permission ps)
        {
            // A null permission or member list gives an empty string rather than an error.
            if (ps == null || ps.Members == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < ps.Members.Length; i++)
            {
                sb.Append(ps.Members[i].LoginName);
                // Commas go between names only, e.g. three members give "a,b,c".
                if (ps.Members.Length - 1 > i)
                {
                    sb.Append(",");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Save Content Type Configuration to file
        /// </summary>
        /// <param name="ctc"></param>
        /// <param name="web"></param>
        private void SaveCTCToFile(ContentTypeConfiguration ctc, SPWeb web)
        {
            MemoryStream stream = new MemoryStream();
            SerializeCTC(stream, ctc);
            // Rewound, so the file is written from the start of the serialized configuration.
            stream.Position = 0;

            // The file is written during a GET request, which SharePoint refuses unless unsafe
            // updates are allowed for the web.
            web.AllowUnsafeUpdates = true;
            SPFolder folder = web.GetFolder(this.Folder.UniqueId);
            folder.Files.Add(ContentTypeCollectionFile, stream, true);
            folder.Update();
            web.AllowUnsafeUpdates = false;

            //Update cache
            CurrentCache.Insert(this.ContentTypeConfigurationCacheKey, ctc);
        }

        /// <summary>
        /// Get contentType from SPcontenttype object
        /// </summary>
        /// <param name="contentTypeId"></param>
        /// <returns></returns>
        private ContentType GetContentType(string contentTypeId)
        {
            foreach (ContentType ct in contentTypeConfiguration.ContentTypes)
            {
                if (ct.Id == contentTypeId)
                {
                    return ct;
                }
            }
            return null;
        }

        #endregion 

        #region Public Methods
        /// <summary>
        /// Get Field index in Content Type
        /// </summary>
        /// <param name="spContentType"></param>
        /// <param name="fieldId"></param>
        /// <returns></returns>
        public static int GetFieldOrder(SPContentType spContentType, Guid fieldId)
        {
            SPFieldLinkCollection links = spContentType.FieldLinks;
            int index = 0;
            foreach (SPFieldLink link in links)
            {
                if (link.Id == fieldId)
                {
                    return index;
                }
                index++;
            }
            // When the field is not linked to the content type, the count of links is returned,
            // which sorts the field after all linked ones.
            return index; // wrong field order
        }

        /// <summary>
        /// Get ContentType's Columns property collection
        /// </summary>
        /// <param name="contentTypeId"></param>
        /// <returns></returns>
        public List<ColumnPermission> Get(string contentTypeId)
        {
            List<ColumnPermission> list = new List<ColumnPermission>();
            ContentType contentType = GetContentType(contentTypeId);

            SPContentType spContentType = this.list.ContentTypes[new SPContentTypeId(contentTypeId)];

            foreach (Field f in contentType.Fields)
            {
                SPField spField = this.List.Fields[f.Id];
                string title = spField.Title;
                //special case for created info field 
                // The created-info field gets a resource title in place of its own.
                if (GlobalConstants.CreatedFieldId.CompareTo(f.Id.ToString()) == 0)
                {
                    title = Sysabex_SharePointColumnProtector.CreatedInfoField_Title;
                }
                // Created By and Modified By are left out of the permission list.
                if (GlobalConstants.CreatedByField.CompareTo(spField.InternalName) != 0 && GlobalConstants.ModifiedByField.CompareTo(spField.InternalName) != 0)
                {
                    int index = GetFieldOrder(spContentType, spField.Id);
                    ColumnPermission columnPermission = new ColumnPermission(title, f.Id,
                        GetString(f.Edit), GetString(f.Display), GetString(f.Deny), f.ReadOnly, index);
                    list.Add(columnPermission);
                }
            }
            list.Sort(ColumnPermission.SortByReadOnly);
            return list;
        }

        /// <summary>
        /// Load content type configuration file.
        /// </summary>
        public void LoadConfiguration()
        {
            // The cached object is shared by every request, so changes made to it are seen by all
            // users before they are saved.
            if (CurrentCache[this.ContentTypeConfigurationCacheKey] == null)
            {
                SPFile file = this.Web.GetFile(this.FileUrl);
                if (file.Exists)
                {
                    using (Stream stream = file.OpenBinaryStream())
                    {
                        this.contentTypeConfiguration = DeserializeCTC(stream);
                    }
                }
                else
                {
                    // When the file is missing, a default configuration is built from the list and
                    // saved, then this method runs again; saving fills the cache, so the second
                    // call takes it from there.
                    this.SaveCTCToFile();
                    this.LoadConfiguration();
                }
                CurrentCache.Insert(this.ContentTypeConfigurationCacheKey, contentTypeConfiguration);
            }
            else
            {
                this.contentTypeConfiguration = (ContentTypeConfiguration)CurrentCache[this.ContentTypeConfigurationCacheKey];
            }
        }

        /// <summary>
        /// Reset Content Type setting
        /// </summary>
        public void ResetSettings()
        {
            // The file is deleted with elevated rights so users without write access to the list
            // folder can still reset.
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite site = new SPSite(Web.Site.ID))
                using (SPWeb web = site.OpenWeb(Web.ID))
                {
                    web.AllowUnsafeUpdates = true;
                    SPFile file = web.GetFile(FileUrl);
                    if (file.Exists)
                    {
                        file.Delete();
                    }
                    web.AllowUnsafeUpdates = false;
                }
            });
            // The cache is cleared so that the load below regenerates and saves a default file,
            // and Synchronize then adds anything the default lacks.
            CurrentCache.Remove(ContentTypeConfigurationCacheKey);
            this.LoadConfiguration();
            this.Synchronize();
        }

        /// <summary>
        /// Save CTC to file
        /// </summary>
        private void SaveCTCToFile()
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                using (SPSite site = new SPSite(Web.Site.ID))
                using (SPWeb web = site.OpenWeb(Web.ID))
                {
                    // The list is opened again through the elevated web so the save runs with
                    // elevated rights.
                    ContentTypeConfiguration ctc = new ContentTypeConfiguration(web.Lists[ListID]);
                    SaveCTCToFile(ctc, web);
                }
            }
            );
        }

        /// <summary>
        /// Update ContentTypeCollection.xml
        /// </summary>
        /// <param name="columnPermissions"></param>
        /// <param name="contentTypeId"></param>
        public void Update(List<ColumnPermission> columnPermissions, string contentTypeId)
        {
            ContentType contentType = this.GetContentType(contentTypeId);

            //Update each field
            foreach (Field field in contentType.Fields)
            {
                // Fields without an entry in the submitted list keep their saved members.
                ColumnPermission columnPermission = ColumnPermission.Get(columnPermissions, field.Id);

                if (columnPermission != null)
                {
                    RoleAssignment[] array = RoleAssignment.GetArray(columnPermission.EditCommaSeparatedAccounts, this.List);
                    if (field.Edit == null)
                    {
                        field.Edit = new Permission(array);
                    }
                    else
                    {
                        field.Edit.Members = array;
                    }

                    array = RoleAssignment.GetArray(columnPermission.DisplayCommaSeparatedAccounts, this.List);
                    if (field.Display == null)
                    {
                        field.Display = new Permission(array);
                    }
                    else
                    {
                        field.Display.Members = array;
                    }

                    array = RoleAssignment.GetArray(columnPermission.DenyCommaSeparatedAccounts, this.List);
                    if (field.Deny == null)
                    {
                        field.Deny = new Permission(array);
                    }
                    else
                    {
                        field.Deny.Members = array;
                    }
                }
            }
            //Save ContentTypeConfiguration to file
            this.SaveCTCToFile(contentTypeConfiguration, this.Web);
        }

        /// <summary>
        /// Update content type's availablity by id
        /// </summary>
        /// <param name="contentTypeId"></param>
        /// <param name="available"></param>
        public void UpdateAvailablity(string contentTypeId, bool available)
        {
            ContentType contentType = this.GetContentType(contentTypeId);
            // Throws when the id is not in the configuration, since GetContentType returns null.
            contentType.Available = available;
            this.SaveCTCToFile(contentTypeConfiguration, this.Web);
        }

        /// <summary>
        /// Update All content types' availablity
        /// </summary>
        /// <param name="available"></param>
        public void UpdateAvailablity(bool available)
        {
            foreach (ContentType contentType in contentTypeConfiguration.ContentTypes)
            {
                contentType.Available = available;
            }
            this.SaveCTCToFile(contentTypeConfiguration, this.Web);
        }
        /// <summary>
        /// Is the field disabled?
        /// </summary>
        /// <param name="spField"></param>
        /// <returns></returns>
        public static bool FieldDisabled(SPField spField)
        {
            return spField.Hidden || spField.Type == SPFieldType.Attachments;
        }

        /// <summary>
        /// Display
        /// </summary>
        /// <param name="spField"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool Display(SPField spField, SPUser user)
        {
            // List managers always see every field, whatever the rules say.
            if (List.DoesUserHavePermissions(SPBasePermissions.ManageLists))
            {
                return true;
            }
            Field f = Field.Get(ContentType.Fields, spField.Id);
            return GetDisplay(user, f);
        }

        /// <summary>
        /// GetDisplay
        /// </summary>
        /// <param name="spUser"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        bool GetDisplay(SPUser spUser, Field field)
        {
            if (field == null)
            {
                // A field with no rule entry is denied, so a new column stays hidden until it is
                // configured.
                return false;
            }
            return RoleAssignment.Exist(field.Display, spUser, this.Web.Groups);
        }

        /// <summary>
        /// Edit
        /// </summary>
        /// <param name="spField"></param>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool Edit(SPField spField, SPUser user)
        {
            if (List.DoesUserHavePermissions(SPBasePermissions.ManageLists))
            {
                return true;
            }

            Field f = Field.Get(ContentType.Fields, spField.Id);
            return GetEdit(user, f);
        }

        /// <summary>
        /// GetEdit
        /// </summary>
        /// <param name="spUser"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        bool GetEdit(SPUser spUser, Field field)
        {
            if (field == null)
            {
                return false;
            }
            return RoleAssignment.Exist(field.Edit, spUser, this.Web.Groups);
        }

        /// <summary>
        /// ViewDisallowed
        /// </summary>
        /// <param name="view"></param>
        /// <param name="user"></param>
        /// <param name="isGridType"></param>
        /// <returns></returns>
        public bool ViewDisallowed(SPView view, SPUser user, bool isGridType)
        {
            // List managers are never blocked from a view.
            if (List.DoesUserHavePermissions(SPBasePermissions.ManageLists))
            {
                return false;
            }

            bool gridMode = false;

            if (isGridType || view.Type.ToLower() == "grid")
            {
                gridMode = true;
            }

            //Look at all of the fields that this view will display
            foreach (string viewField in view.ViewFields)
            {
                SPField spField = List.Fields.GetFieldByInternalName(viewField);
                // Hidden and attachment fields are not protected, so they never block a view.
                if (FieldDisabled(spField))
                {
                    continue;
                }
                //Loop thru the managed content types
                foreach (ContentType contentType in contentTypeConfiguration.ContentTypes)
                {
                    // Sets the ContentType property because Display and Edit read their rules from
                    // it; it keeps the last type checked after the loop.
                    ContentType = contentType;
                    //If the managed content type is turned on
                    if (contentType.Available)
                    {

                        //If the field is the Title field and display as LinkToItem is enabled
                        if (IsLinkTitleField(viewField))
                        {
                            // LinkTitle columns are checked against the rules of the Title field
                            // they show.
                            spField = List.Fields[new Guid(GlobalConstants.TitleFieldId)];
                        }

                        //If the view field is the Name field and display as LinkToDocument is enabled
                        if (IsLinkFilenameNoMenuField(viewField))
                        {
                            // LinkFilename columns are checked against the rules of the file name
                            // field they show.
                            spField = List.Fields[new Guid(GlobalConstants.FileLeafRefFieldId)];
                        }

                        if (IsCreatedInfoField(viewField))
                        {
                            // Created, Modified, Author, Editor and version columns are all
                            // checked under the one created-info field entry.
                            spField = List.Fields[new Guid(GlobalConstants.CreatedFieldId)];
                        }
                        //If gridmode is on and the user does not have edit rights to the field and the field is not read only
                        //(a field that this content type does not configure is left to the others)
                        if (gridMode && Field.Get(ContentType.Fields, spField.Id) != null && !Edit(spField, user) && !spField.ReadOnlyField)
                        {
                            return true;
                        }



                        //Which actions should we take for different header link field
                        if (Field.Get(ContentType.Fields, spField.Id) != null)
                        {
                            //If the user does not have Display rights or Edit Rights
                            if (!Display(spField, user) && !Edit(spField, user))
                            {
                                return true;
                            }
                        }
                    }

                }
            }

            return false;
        }

        static bool IsLinkFilenameNoMenuField(string viewField)
        {
            return string.Compare(viewField, GlobalConstants.LinkFilenameNoMenuField, false) == 0 || string.Compare(viewField, GlobalConstants.LinkFilenameField, false) == 0;
        }

        static bool IsLinkTitleField(string viewField)
        {
            return string.Compare(viewField, GlobalConstants.LinkTitleField, false) == 0 || string.Compare(viewField, GlobalConstants.LinkTitleNoMenuField, false) == 0;
        }

        /// <summary>
        /// IsCreatedInfoField
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static bool IsCreatedInfoField(string fieldName)
        {
            if (string.Compare(fieldName, GlobalConstants.CreatedField, false) == 0 ||
                       string.Compare(fieldName, GlobalConstants.ModifiedField, false) == 0 ||
                       string.Compare(fieldName, GlobalConstants.AuthorField, false) == 0 ||
                       string.Compare(fieldName, GlobalConstants.UiVersionStringField, false) == 0 ||
                       string.Compare(fieldName, GlobalConstants.EditorField, false) == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Synchronize the configuration with the list's content types and fields
        /// </summary>
        public void Synchronize()
        {
            // The | does not short-circuit: both steps run, and the file is saved if either fixed
            // anything.
            if (SynchronizeContentTypesToFields() | SynchronizeContentTypes())
            {
                this.SaveCTCToFile(contentTypeConfiguration, this.Web);
            }
        }

        /// <summary>
        /// Get list fields that should be hidden
        /// </summary>
        /// <param name="spUser"></param>
        /// <param name="permissionMode"></param>
        /// <param name="prefix"></param>
        /// <returns></returns>
        public List<string> GetDeniedFields(SPUser spUser, SCPPermissionMode permissionMode, string prefix)
        {
            // Null, not an empty list, means list managers have nothing hidden; callers must check
            // for null.
            if (List.DoesUserHavePermissions(SPBasePermissions.ManageLists))
            {
                return null;
            }
            List<string> returnList = new List<string>();
            foreach (ContentType contentType in ContentTypes)
            {
                Field[] fields = contentType.Fields;
                foreach (Field field in fields)
                {
                    if (!AuthedByMode(spUser, permissionMode, field))
                    {
                        // Title, FileRef and Created stand for groups of related view columns that
                        // are hidden together and placed at the start of the list.
                        if (field.InternalName == GlobalConstants.TitleField)
                        {
                            if (!returnList.Contains(prefix + field.InternalName))
                            {
                                returnList.InsertRange(0, AddPrefix(GlobalConstants.TitleFieldNames, prefix));
                                continue;
                            }
                        }
                        if (field.InternalName == GlobalConstants.FileRefField)
                        {
                            if (!returnList.Contains(prefix + field.InternalName))
                            {
                                returnList.InsertRange(0, AddPrefix(GlobalConstants.FileFieldNames, prefix));
                                continue;
                            }
                        }
                        if (field.InternalName == GlobalConstants.CreatedField)
                        {
                            if (!returnList.Contains(prefix + field.InternalName))
                            {
                                returnList.InsertRange(0, AddPrefix(GlobalConstants.MetadataFieldNames, prefix));
                                continue;
                            }
                        }
                        if (!returnList.Contains(prefix + field.InternalName))
                        {
                            returnList.Add(prefix + field.InternalName);
                        }
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Set content type enabled
        /// </summary>
        /// <param name="available"></param>
        public void SetEnabled(bool available)
        {
            // Turning one type on enables the site; turning off disables the site only when no
            // content type is still available.
            if (available)
            {
                this.Enabled = true;
                return;
            }
            foreach (ContentType contentType in contentTypeConfiguration.ContentTypes)
            {
                if (contentType.Available)
                {
                    this.Enabled = true;
                    return;
                }
            }
            this.Enabled = false;
        }
        #endregion

        #region Private Helper Methods
        /// <summary>
        /// AuthedByMode
        /// </summary>
        /// <param name="spUser"></param>
        /// <param name="permissionMode"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        private bool AuthedByMode(SPUser spUser, SCPPermissionMode permissionMode, Field field)
        {
            // Display mode accepts display or edit rights; Edit mode accepts only edit rights.
            if (permissionMode == SCPPermissionMode.Display)
            {
                if (this.GetDisplay(spUser, field) ||
                    this.GetEdit(spUser, field))
                {
                    return true;
                }
            }
            if (permissionMode == SCPPermissionMode.Edit && this.GetEdit(spUser, field))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Check content type manager's validation and fix it sliently on update.
        /// </summary>
        /// <returns>If any fix is needed</returns>
        bool SynchronizeContentTypesToFields()
        {
            bool fixIsNeeded = false;
            List<ContentType> removedContentTypes = new List<ContentType>();
            // Removals are collected first and applied afterwards, because the arrays cannot
            // change while being enumerated.
            foreach (ContentType contentType in this.contentTypeConfiguration.ContentTypes)
            {
                SPContentType spContentType = this.List.ContentTypes[new SPContentTypeId(contentType.Id)];
                // if the content type no longer exists in the list, then delete it
                if (spContentType == null)
                {
                    //Fix invalid content type
                    fixIsNeeded = true;
                    removedContentTypes.Add(contentType);
                    continue;
                }
                List<Field> removedFields = new List<Field>();
                foreach (Field field in contentType.Fields)
                {
                    SPField spField = GetField(this.List.Fields, field.Id);
                    if (spField == null)
                    {
                        //Delete not alive field
                        removedFields.Add(field);
                        fixIsNeeded = true;
                    }
                }

                if (removedFields.Count > 0)
                {
                    List<Field> tmpFields = new List<Field>(contentType.Fields);
                    foreach (Field field in removedFields)
                    {
                        tmpFields.Remove(field);
                    }
                    // refresh
                    contentType.Fields = tmpFields.ToArray();
                }
            }
            if (removedContentTypes.Count > 0)
            {
                List<ContentType> tmpContentTypes = new List<ContentType>(contentTypeConfiguration.ContentTypes);
                foreach (ContentType removedContentType in removedContentTypes)
                {
                    tmpContentTypes.Remove(removedContentType);
                }
                contentTypeConfiguration.ContentTypes = tmpContentTypes.ToArray();
            }

            return fixIsNeeded;
        }

        /// <summary>
        /// Check ContentTypes' Sychronization 
        /// </summary>
        /// <returns></returns>
        bool SynchronizeContentTypes()
        {
            bool fixIsNeeded = false;
            List<ContentType> addingContentTypes = new List<ContentType>();
            foreach (SPContentType spContentType in this.List.ContentTypes)
            {
                // Known content types get any new visible fields; unknown ones are added whole.
                ContentType contentType = this.GetContentType(spContentType.Id.ToString());
                if (contentType != null)
                {
                    List<Field> addedFields = new List<Field>();
                    foreach (SPField spField in spContentType.Fields)
                    {
                        Field field = Field.Get(contentType.Fields, spField.Id);
                        // Hidden and attachment fields and those already configured are skipped.
                        if (FieldDisabled(spField) || field != null)
                            continue;
                        addedFields.Add(new Field(spField, this.List));
                        fixIsNeeded = true;
                    }
                    if (addedFields.Count > 0)
                    {
                        List<Field> tmpFields = new List<Field>(contentType.Fields);
                        tmpFields.AddRange(addedFields);
                        contentType.Fields = tmpFields.ToArray();
                    }
                    continue;
                }

                addingContentTypes.Add(new ContentType(spContentType));
                fixIsNeeded = true;
            }
            if (addingContentTypes.Count <= 0)
                return fixIsNeeded;
            List<ContentType> tmpContentTypes = new List<ContentType>(contentTypeConfiguration.ContentTypes);
            tmpContentTypes.AddRange(addingContentTypes);
            contentTypeConfiguration.ContentTypes = tmpContentTypes.ToArray();
            return fixIsNeeded;
        }

        /// <summary>
        /// Deserialize ContentTypeConfiguration from stream
        /// </summary>
        /// <param name="stream"></param>
        /// <returns></returns>
        private static ContentTypeConfiguration DeserializeCTC(Stream stream)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ContentTypeConfiguration));
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are refused and no resolver is set, so the stored XML cannot pull in entities
            // or outside files.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                return (ContentTypeConfiguration)xmlSerializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Serialize ContentTypeConfiguration to stream
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="ctc"></param>
        private static void SerializeCTC(Stream stream, ContentTypeConfiguration ctc)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ContentTypeConfiguration));
            xmlSerializer.Serialize(stream, ctc);
        }

        /// <summary>
        /// Get folder
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        private static SPFolder GetFolder(SPList list)
        {
            if (list.BaseType == SPBaseType.DocumentLibrary)
                return list.RootFolder.SubFolders["Forms"];
            return list.RootFolder;
        }

        /// <summary>
        /// Get SPField
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="fieldId"></param>
        /// <returns></returns>
        static SPField GetField(SPFieldCollection collection, Guid fieldId)
        {
            foreach (SPField field in collection)
            {
                if (field.Id == fieldId)
                {
                    return field;
                }
            }
            return null;
        }


        /// <summary>
        /// Add prefix to each list
        /// </summary>
        /// <param name="array"></param>
        /// <param name="prefix"></param>
        /// <returns>A prefixed copy; the shared array stays as it is</returns>
        static string[] AddPrefix(string[] array, string prefix)
        {
            if (array == null || prefix == null || prefix == string.Empty)
            {
                return array;
            }
            int length = array.Length;
            string[] prefixed = new string[length];
            for (int i = 0; i < length; i++)
            {
                prefixed[i] = prefix + array[i];
            }
            return prefixed;
        }
        #endregion
    }
}
