/*
 * Represents one permitted member by a single login name, taken from a group's name or from a
 * user's login. GetArray builds members from a comma-separated string. Exist checks a user against
 * a Permission: the system account always matches, and otherwise a member matches by
 * case-insensitive login name, by a same-named group containing the current user, or by a role of
 * the current HTTP user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.SharePoint;

namespace Sysabex.SharePointColumnProtector.Business
{
    public class RoleAssignment
    {
        #region Fields (1) 

        private string _loginName;

        #endregion Fields 

        #region Properties (1) 

        [XmlAttribute()]
        public string LoginName
        {
            get { return _loginName; }
            set { _loginName = value; }
        }

        #endregion Properties 

        #region Constructors (4) 

        public RoleAssignment()
        { }

        public RoleAssignment(Microsoft.SharePoint.SPRoleAssignment spRoleAssignment)
            : this(spRoleAssignment.Member)
        {
        }

        public RoleAssignment(Microsoft.SharePoint.SPPrincipal member)
            : this()
        {
            // Groups are recorded by Name. Any other principal is cast to SPUser, so a principal
            // of another kind throws InvalidCastException.
            if (member is Microsoft.SharePoint.SPGroup)
            {
                this.LoginName = member.Name;
            }
            else
            {
                this.LoginName = ((Microsoft.SharePoint.SPUser)member).LoginName;
            }
        }

        public RoleAssignment(string loginName)
            : this()
        {
            this.LoginName = loginName;
        }

        #endregion Constructors 

        #region Methods (3) 

        // Public Methods (2) 

        public static RoleAssignment[] GetArray(string commaSeparatedMembers, SPList list)
        {
            // Empty entries are dropped but entries are not trimmed, so "a, b" gives "a" and " b".
            // An input such as ",," leaves no entries and returns null rather than an empty array.
            string[] members = commaSeparatedMembers.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            if (members.Length < 1)
                return null;

            List<RoleAssignment> loginNames = new List<RoleAssignment>();
            foreach (string member in members)
            {
                RoleAssignment ra = new RoleAssignment(member);
                loginNames.Add(ra);
            }

            return loginNames.ToArray();
        }

        public static bool Exist(Permission permission, SPUser user, SPGroupCollection spGroupCollection)
        {
            // This check runs before the system-account shortcut, so without any permission even
            // the system account gets false.
            if (permission == null || permission.Members == null)
                return false;

            //dubious sharepoint/system user, skipping it
            if (user.LoginName== GlobalConstants.SystemAccountName)
            {
                return true;
            }

            foreach (RoleAssignment ra in permission.Members)
            {
                // Members are tested in order, and for each member the three tests run in turn.
                // The first test that succeeds returns true.
                if (string.Compare(ra.LoginName, user.LoginName, true) == 0)
                {
                    return true;
                }
                else if(RoleAssignment.IsUserInGroups(spGroupCollection, ra))
                {
                    return true;
                }
                else if (System.Web.HttpContext.Current.User.IsInRole(ra.LoginName))
                {
                    return true;
                }
            }
            return false;
        }

        // Private Methods (1) 

        private static bool IsUserInGroups(SPGroupCollection spGroupCollection, RoleAssignment ra)
        {
            foreach (SPGroup group in spGroupCollection)
            {
                // Group names are compared case-insensitively. Membership is tested with
                // ContainsCurrentUser, which looks at the current request's user, not at the user
                // passed to Exist.
                if (string.Compare(group.Name, ra.LoginName, true) == 0
                    && group.ContainsCurrentUser)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion Methods 
    }
}
