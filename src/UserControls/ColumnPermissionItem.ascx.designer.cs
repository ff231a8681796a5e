namespace Sysabex.SharePointColumnProtector.UserControls
{
    public partial class ColumnPermissionItem
    {
        protected global::System.Web.UI.WebControls.HiddenField hidColumnId;
        protected global::System.Web.UI.WebControls.HiddenField hidMode;
        protected global::System.Web.UI.WebControls.HiddenField hidReadOnly;
        protected global::System.Web.UI.WebControls.PlaceHolder phHeader;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litSetAllHeader;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor FMPeopleEditor1;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litColumnNameHeader;
        protected global::System.Web.UI.WebControls.PlaceHolder phEditHeader;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litEditHeader;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perAllowEditHeader;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litEditBottomHeader;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litDispHeader;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perAllowDispHeader;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litDispBottomHeader;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litDisAllowHeader;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perDisAllowHeader;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litDisAllowBottomHeader;
        protected global::System.Web.UI.WebControls.PlaceHolder phItem;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litColumnName;
        protected global::System.Web.UI.WebControls.PlaceHolder phEditItem;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perAllowEdit;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perAllowDisp;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perDisAllow;
        protected global::System.Web.UI.WebControls.PlaceHolder phAlternatingItem;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral litAlternatingColumnName;
        protected global::System.Web.UI.WebControls.PlaceHolder phEditAlternatingItem;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perAlternatingAllowEdit;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perAlternatingAllowDisp;
        protected global::System.Web.UI.WebControls.Panel Panel2;
        protected global::Sysabex.SharePointColumnProtector.WebControls.FMPeopleEditor perAlternatingDisAllow;
    }
}
