/*
 * Holds the members a permission grants, serialized as a Members array of Member elements. The
 * SPRoleAssignmentCollection constructor converts each SharePoint role assignment into a
 * RoleAssignment in collection order. RoleAssignment.Exist then reads Members to decide whether a
 * user matches.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Sysabex.SharePointColumnProtector.Business
{
    public class Permission
    {
        #region Fields (1) 

        private RoleAssignment[] _roleAssignments;

        #endregion Fields 

        #region Properties (1) 

        [XmlArray("Members")]
        [XmlArrayItem("Member")]
        public RoleAssignment[] Members
        {
            get { return _roleAssignments; }
            set { _roleAssignments = value; }
        }

        #endregion Properties 

        #region Constructors (3) 

        public Permission() { }

        /// <summary>
        /// Keeps the array as given, including null, which RoleAssignment.GetArray returns for an
        /// empty string. Exist treats null Members as no match.
        /// </summary>
        public Permission(RoleAssignment[] members)
            : this()
        {
            this.Members = members;
        }

        public Permission(Microsoft.SharePoint.SPRoleAssignmentCollection spRoleAssignmentCollection)
            : this()
        {
            List<RoleAssignment> assignments = new List<RoleAssignment>();
            foreach (Microsoft.SharePoint.SPRoleAssignment spRoleAssignment in spRoleAssignmentCollection)
            {
                assignments.Add(new RoleAssignment(spRoleAssignment));
            }
            this.Members = assignments.ToArray();
        }

        #endregion Constructors 
    }
}
