/*
 * Describes one list column for XML serialization: its id, internal name, read-only flag and its
 * Edit, Display and Deny permission elements. When built from an SPField and a securable object,
 * it seeds just one permission from that object's role assignments: Display for read-only columns,
 * Edit otherwise. Get finds a column by id in an array.
 */
using System;
using Microsoft.SharePoint;
using System.Xml.Serialization;

namespace Sysabex.SharePointColumnProtector.Business
{
    public class Field
    {
        private Guid _Id;

        [XmlAttribute("Id")]
        public Guid Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private string _InternalName;

        [XmlAttribute("InternalName")]
        public string InternalName
        {
            get { return _InternalName; }
            set { _InternalName = value; }
        }


        private Permission _Edit;

        [XmlElement("Edit")]
        public Permission Edit
        {
            get { return _Edit; }
            set { _Edit = value; }
        }

        private Permission _Display;

        [XmlElement("Display")]
        public Permission Display
        {
            get { return _Display; }
            set { _Display = value; }
        }

        private Permission _Deny;

        [XmlElement("Deny")]
        public Permission Deny
        {
            get { return _Deny; }
            set { _Deny = value; }
        }
      
        private bool _ReadOnly;

        [XmlAttribute("ReadOnly")]
        public bool ReadOnly
        {
            get { return _ReadOnly; }
            set { _ReadOnly = value; }
        }

        /// <summary>
        /// Example: a read-only field gets Display and leaves Edit and Deny null, while a writable
        /// one gets Edit and leaves Display and Deny null.
        /// </summary>
        public Field(SPField spField, ISecurableObject spList)
            : this()
        {
            Id = spField.Id;
            ReadOnly = spField.ReadOnlyField;
            _InternalName = spField.InternalName;
            if (ReadOnly)
            {
                Display = new Permission(spList.RoleAssignments);
            }
            else
            {
                Edit = new Permission(spList.RoleAssignments);
            }
        }

        /// <summary>
        /// Used by the serializer; every property keeps its default.
        /// </summary>
        public Field()
        {

        }

        /// <summary>
        /// Linear scan that returns the first field whose Id matches, or null if none does; a null
        /// array or a null element throws when it is reached.
        /// </summary>
        public static Field Get(Field[] fields, Guid id)
        {
            foreach (Field field in fields)
            {
                if (field.Id == id)
                {
                    return field;
                }
            }
            return null;
        }
    }
}
