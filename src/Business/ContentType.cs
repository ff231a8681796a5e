/*
 * Models one content type of a SharePoint list for XML serialization: its id, an availability flag
 * and an array of fields, plus localized action text and description that are picked from that
 * flag. The SPList constructor looks the content type up by id and keeps each field that
 * ContentTypeManager.FieldDisabled does not exclude. It then appends the list's Created field. The
 * SPContentType constructor reaches the same path through the content type's parent list, and no
 * constructor here sets Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.SharePoint;

namespace Sysabex.SharePointColumnProtector.Business
{
    public class ContentType
    {
        #region Fields (2) 

        private string _id;
        private string _name;

        #endregion Fields 

        #region Properties (6) 

        /// <summary>
        /// Returns the "off" action text while Available is false and the "on" text otherwise.
        /// Admin compares a clicked link's text with the off text to decide which way to switch.
        /// </summary>
        public string AvailableActionText
        {
            get
            {
                if (!this.Available)
                {
                    return Resources.Sysabex_SharePointColumnProtector.ContentType_AvailableOffActionText;
                }
                else
                {
                    return Resources.Sysabex_SharePointColumnProtector.ContentType_AvailableOnActionText;
                }
            }
        }

        public string AvailableDesc
        {
            get
            {
                if (!this.Available)
                {
                    return Resources.Sysabex_SharePointColumnProtector.ContentType_AvailableOffDesc;
                }
                else
                {
                    return Resources.Sysabex_SharePointColumnProtector.ContentType_AvailableOnDesc;
                }
            }
        }
        [XmlAttribute("Id")]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }
        [XmlAttribute("Available")]
        public bool Available
        {
            get { return _available; }
            set { _available = value; }
        }
        [XmlArray("Fields")]
        [XmlArrayItem("Field")]
        public Field[] Fields
        {
            get { return _fields; }
            set { _fields = value; }
        }
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        #endregion Properties 

        #region Constructors (4) 

        public ContentType()
        { }

        /// <summary>
        /// Starts as not available. The parameterless constructor also leaves Available false,
        /// because that is the bool default.
        /// </summary>
        public ContentType(string contentTypeId)
            : this()
        {
            this.Id = contentTypeId;
            this.Available = false;
        }

        public ContentType(SPList spList, string contentTypeId)
            : this(contentTypeId)
        {
            // The stored id string is parsed into an SPContentTypeId and used as the key into this
            // list's own content types.
            SPContentType spContentType = spList.ContentTypes[new SPContentTypeId(this.Id)];
            List<Field> fields = new List<Field>();
            foreach (SPField field in spContentType.Fields)
            {
                if (!ContentTypeManager.FieldDisabled(field))
                {
                    // Fields from the content type are built against its ParentList, while the
                    // Created field below uses spList. Through the SPContentType constructor both
                    // are the same list.
                    Field f = new Field(field, spContentType.ParentList);
                    fields.Add(f);
                }
            }

            // Appended after the filter loop, so Created is always the last entry and is never
            // checked by FieldDisabled.
            SPField createdField = spList.Fields[new Guid(GlobalConstants.CreatedFieldId)];
            Field f1 = new Field(createdField, spList);
            fields.Add(f1);
            this.Fields = fields.ToArray();
        }

        /// <summary>
        /// Chains through the SPList constructor, so the content type is looked up again by its id
        /// string on its parent list.
        /// </summary>
        public ContentType(SPContentType spContentType)
            : this(spContentType.ParentList, spContentType.Id.ToString())
        {
        }

        #endregion Constructors 

        #region Fields (2) 

        bool _available;
        Field[] _fields;

        #endregion Fields 
    }
}
