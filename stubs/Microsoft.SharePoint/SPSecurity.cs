// Stand-in for SharePoint's users, groups, role assignments and elevation, in memory.
using System;
using System.Collections.Generic;

namespace Microsoft.SharePoint
{
    [Flags]
    public enum SPBasePermissions : ulong
    {
        EmptyMask = 0,
        ViewListItems = 0x1,
        AddListItems = 0x2,
        EditListItems = 0x4,
        DeleteListItems = 0x8,
        ManageLists = 0x800,
        FullMask = 0x7FFFFFFFFFFFFFFF
    }

    public interface ISecurableObject
    {
        SPRoleAssignmentCollection RoleAssignments { get; }
    }

    public abstract class SPPrincipal
    {
        public string Name { get; protected set; }

        internal abstract bool Holds(SPUser user);
    }

    public class SPUser : SPPrincipal
    {
        readonly SPWeb web;

        internal SPUser(SPWeb web, string loginName)
        {
            this.web = web;
            LoginName = loginName;
            Name = loginName;
        }

        public string LoginName { get; private set; }
        public bool IsSiteAdmin { get; set; }

        internal bool IsSystem
        {
            get { return LoginName == @"SHAREPOINT\system"; }
        }

        /// <summary>
        /// The web's groups that hold this user.
        /// </summary>
        public SPGroupCollection Groups
        {
            get
            {
                SPGroupCollection groups = new SPGroupCollection(web);
                groups.AddRange(web.SiteGroups.FindAll(delegate(SPGroup g) { return g.Holds(this); }));
                return groups;
            }
        }

        internal override bool Holds(SPUser user)
        {
            return string.Compare(LoginName, user.LoginName, true) == 0;
        }
    }

    public class SPGroup : SPPrincipal
    {
        readonly SPWeb web;
        readonly List<SPUser> users = new List<SPUser>();

        internal SPGroup(SPWeb web, string name)
        {
            this.web = web;
            Name = name;
        }

        public void AddUser(SPUser user)
        {
            users.Add(user);
        }

        public bool ContainsCurrentUser
        {
            get { return Holds(web.CurrentUser); }
        }

        internal override bool Holds(SPUser user)
        {
            return users.Exists(delegate(SPUser u) { return u.Holds(user); });
        }
    }

    public class SPUserCollection : SPBaseCollection<SPUser>
    {
        readonly SPWeb web;

        internal SPUserCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPUser this[string loginName]
        {
            get { return Get(delegate(SPUser u) { return string.Compare(u.LoginName, loginName, true) == 0; }, loginName); }
        }

        public void Add(string loginName, string email, string name, string notes)
        {
            // Email, name and notes are dropped, so the display name is the login name, unlike
            // SharePoint, which stores all three.
            Add(new SPUser(web, loginName));
        }
    }

    public class SPGroupCollection : SPBaseCollection<SPGroup>
    {
        readonly SPWeb web;

        internal SPGroupCollection(SPWeb web)
        {
            this.web = web;
        }

        public SPGroup this[string name]
        {
            get { return Get(delegate(SPGroup g) { return string.Compare(g.Name, name, true) == 0; }, name); }
        }

        public void Add(string name, SPPrincipal owner, SPUser defaultUser, string description)
        {
            SPGroup group = new SPGroup(web, name);
            Add(group);
            if (defaultUser != null)
                group.AddUser(defaultUser);
        }
    }

    public class SPRoleAssignment
    {
        /// <summary>
        /// Stand-in: the member with the rights its role definitions would give.
        /// </summary>
        public SPRoleAssignment(SPPrincipal member, SPBasePermissions permissions)
        {
            Member = member;
            Permissions = permissions;
        }

        public SPPrincipal Member { get; private set; }
        internal SPBasePermissions Permissions { get; private set; }
    }

    public class SPRoleAssignmentCollection : List<SPRoleAssignment>
    {
    }

    public static class SPSecurity
    {
        [ThreadStatic]
        static int elevation;

        public delegate void CodeToRunElevated();

        internal static bool Elevated
        {
            get { return elevation > 0; }
        }

        /// <summary>
        /// Runs the code as SHAREPOINT\system.
        /// </summary>
        public static void RunWithElevatedPrivileges(CodeToRunElevated secureCode)
        {
            // Only a per-thread count read through Elevated is raised, and the delegate runs on
            // the caller's identity, unlike SharePoint, which runs it under the application pool
            // identity so that SPSite objects opened inside act as the system account.
            elevation++;
            try
            {
                secureCode();
            }
            finally
            {
                elevation--;
            }
        }
    }
}
