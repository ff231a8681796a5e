namespace Sysabex.SharePointColumnProtector.Business
{
    /// <summary>
    /// Indicates who can ignore the SCP
    /// </summary>
    public enum IgnoreSCPLevel
    {
        /// <summary>
        /// Users who can manage the list
        /// </summary>
        ManageList,

        /// <summary>
        /// Site admins
        /// </summary>
        SiteAdmin,

        /// <summary>
        /// Nobody, SCP always applies
        /// </summary>
        None
    }
}
