/*
 * Lets a user who holds ManageLists on a list edit the per-column edit, display and deny settings
 * of one content type in that list. Page_Load reads the list and content type IDs from the
 * request, checks the permission and hooks the repeater's ItemDataBound handler. On the first
 * request, OnPreRender loads the configuration through ContentTypeManager, synchronizes it and
 * binds one ColumnPermission per column to the repeater. OnPreRenderComplete gathers the client
 * IDs of the rows' text boxes into three hidden fields. BtnOk_Click reads the rows back, writes
 * them with Update and, when a source is given, redirects there.
 */
namespace Sysabex.SharePointColumnProtector.Pages
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Web.UI.WebControls;
    using Sysabex.SharePointColumnProtector.Business;
    using Sysabex.SharePointColumnProtector.Resources;
    using Sysabex.SharePointColumnProtector.UserControls;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.WebControls;
    #endregion

    /// <summary>
    /// Provides edit page functions to manage content types specific permissions
    /// </summary>
    public class ContentType : LayoutsPageBase
    {
        #region -- class members --

        /// <summary>
        /// Set in Page_Load on every request and used only for the permission check there;
        /// OnPreRender looks the list up again by _listID.
        /// </summary>
        protected SPList list;

        private Guid _listID;
        private String _contentTypeID;
        /// <summary>
        /// Null until Valid is first read, so Trial.Expired runs at most once per page instance.
        /// </summary>
        private Boolean? _valid;

        #endregion
        #region -- user controls --

        protected EncodedLiteral litPageTopTitle;
        protected EncodedLiteral litPageTitle;
        protected EncodedLiteral litPageShortDesc;
        protected EncodedLiteral litPageSectionTitle;
        protected EncodedLiteral litPageDesc;
        protected ColumnPermissionItem ColumnPermissionItemHeader;
        protected ColumnPermissionItem ColumnPermissionItem;
        protected Repeater repColumns;

        protected HiddenField hidEditorClientIDItems;
        protected HiddenField hidDisplayClientIDItems;
        protected HiddenField hidDenyClientIDItems;
        protected Button btnOk;

        #endregion
        #region -- properties --

        private Boolean Valid
        {
            get
            {
                if (!_valid.HasValue)
                {
                    _valid = !Trial.Expired(this.Page);
                }
                return _valid.Value;
            }
        }

        #endregion
        #region -- events --
        
        /// <summary>
        /// Here some default settings for the Page are done.
        /// </summary>
        protected void Page_Load(Object sender, EventArgs e)
        {
            // Both IDs are read again on every request, postbacks included, because OnPreRender
            // and BtnOk_Click need them and the fields are not persisted between requests.
            _listID = UrlHelper.GetListID(Request);
            _contentTypeID = UrlHelper.GetContentTypeID(Request);
            list = this.Web.Lists[_listID];
            // Ensure the user has the right SharePoint permission to edit this content type
            if (!list.DoesUserHavePermissions(SPBasePermissions.ManageLists))
            {
                // Users without ManageLists on the list are sent to the layouts AccessDenied page
                // instead of seeing the editor.
                SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, this.Context);
            }
            //Init Event-Handler
            repColumns.ItemDataBound += new RepeaterItemEventHandler(repColumns_ItemDataBound);
        }

        /// <summary>
        /// Prepare Page before render
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            //Register texts
            litPageShortDesc.Text = Sysabex_SharePointColumnProtector.ContentTypeAspx_litPageShortDesc;
            // Runs on postbacks too, so the titles always show the current name of the content
            // type found by _contentTypeID in the list.
            String litPageTitleText = String.Format(Sysabex_SharePointColumnProtector.ContentTypeAspx_litPageTitle, this.Web.Lists[_listID].ContentTypes[new SPContentTypeId(_contentTypeID)].Name);
            litPageTitle.Text = litPageTitleText;
            litPageTopTitle.Text = litPageTitleText;
            //Prepare content
            if (!IsPostBack)
            {
                //Create and initialize Manager
                ContentTypeManager ctm = new ContentTypeManager(this.Web, _listID);
                //Load configuration from list
                ctm.LoadConfiguration();
                //Synchronize Columns with link content type
                ctm.Synchronize();
                //Apply the information to the repeater
                List<ColumnPermission> data = ctm.Get(_contentTypeID);
                // Binding happens only on the first request; on postback the repeater rebuilds its
                // rows from view state and ItemDataBound does not fire, so the values the user
                // typed reach BtnOk_Click.
                repColumns.DataSource = data;
                repColumns.DataBind();
            }
        }

        /// <summary>
        /// Enables or disables controls or performs other stuff right before render phase occures
        /// </summary>
        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            //init
            hidEditorClientIDItems.Value = String.Empty;
            // The three hidden fields are cleared before every render so they never carry IDs from
            // an earlier request.
            hidDisplayClientIDItems.Value = String.Empty;
            hidDenyClientIDItems.Value = String.Empty;
            //Set Client-IDs
            foreach (RepeaterItem ri in repColumns.Items)
            {
                ColumnPermissionItem cp;
                switch (ri.ItemType)
                {
                    case ListItemType.Item:
                        //Item
                        cp = (ColumnPermissionItem)ri.FindControl("ColumnPermissionItem");
                        // Each row appends ";#" plus a client ID, so two rows give ";#id1;#id2"
                        // with a leading separator; the header row receives the client IDs of
                        // these hidden fields in repColumns_ItemDataBound.
                        hidEditorClientIDItems.Value += ";#" + cp.EditItemTextBoxClientID;
                        hidDisplayClientIDItems.Value += ";#" + cp.DispItemTextBoxClientID;
                        hidDenyClientIDItems.Value += ";#" + cp.DenyItemTextBoxClientID;
                        break;
                    // Alternating rows hold their control under a different ID and expose separate
                    // alternating-row text box client IDs, so they need their own case; header and
                    // other row types add nothing.
                    case ListItemType.AlternatingItem:
                        //AlternatingItem
                        cp = (ColumnPermissionItem)ri.FindControl("ColumnPermissionAlternatingItem");
                        hidEditorClientIDItems.Value += ";#" + cp.EditAlternatingItemTextBoxClientID;
                        hidDisplayClientIDItems.Value += ";#" + cp.DispAlternatingItemTextBoxClientID;
                        hidDenyClientIDItems.Value += ";#" + cp.DenyAlternatingItemTextBoxClientID;
                        break;
                }
            }
            // The button stays disabled for the whole request once the trial has expired.
            btnOk.Enabled = Valid;
        }

        /// <summary>
        /// Commits Content Type permissions by takeing the information of the repeated usercontrol data
        /// </summary>
        protected void BtnOk_Click(Object o, EventArgs e)
        {
            // The save only goes ahead when all page validators pass; otherwise nothing is written
            // and no redirect happens.
            if(Page.IsValid)
            {
                List<ColumnPermission> data = new List<ColumnPermission>();
                foreach (RepeaterItem ri in repColumns.Items)
                {
                    ColumnPermissionItem cpi;
                    switch(ri.ItemType)
                    {
                        case ListItemType.Item:
                            cpi = (ColumnPermissionItem)ri.FindControl("ColumnPermissionItem");
                            break;
                        case ListItemType.AlternatingItem:
                            cpi = (ColumnPermissionItem)ri.FindControl("ColumnPermissionAlternatingItem");
                            break;
                        // Header, footer and separator rows yield null and add no ColumnPermission
                        // to the saved data.
                        default :
                            cpi = null;
                            break;
                    }
                    if (cpi != null)
                    {
                        // Column name and ID, the three comma-separated permission values and the
                        // read-only flag are copied from the row's control into a new
                        // ColumnPermission.
                        ColumnPermission cp = new ColumnPermission(cpi.ColumnName, cpi.ColumnId, cpi.CommaSeparatedEditValue, cpi.CommaSeparatedDispValue, cpi.CommaSeparatedDenyValue, cpi.ReadOnly, -1);
                        data.Add(cp);
                    }
                }
                //Create and initialize Manager
                ContentTypeManager ctm = new ContentTypeManager(this.Web, _listID);
                //Load configuration from list
                ctm.LoadConfiguration();
                //Write the new permissions
                ctm.Update(data, _contentTypeID);
                //Return to referring page if need be
                if (Request.QueryString[GlobalConstants.SourceKey] != null)
                {
                    // With a source key present, the user returns to that URL, checked via
                    // SPRedirectFlags.CheckUrl; without it the postback page renders again,
                    // showing the values held in view state.
                    SPUtility.Redirect(Request.QueryString[GlobalConstants.SourceKey], SPRedirectFlags.CheckUrl, this.Context);
                }
            }
        }

        /// <summary>
        /// The header row gets a ColumnPermission built from the header caption text, the column
        /// captions and the client IDs of the three hidden fields. Item and alternating rows get
        /// the bound ColumnPermission from the data source.
        /// </summary>
        void repColumns_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            ColumnPermissionItem cpi = null;
            RepeaterItem ri = e.Item;
            ColumnPermission cp = null;
            switch (ri.ItemType)
            {
                case ListItemType.Header :
                    cpi = (ColumnPermissionItem)ri.FindControl("ColumnPermissionItemHeader");
                    cp = new ColumnPermission(Sysabex_SharePointColumnProtector.ContentTypeAspx_ColumnNameHeader);
                    cpi.EditHeader = Sysabex_SharePointColumnProtector.ContentTypeAspx_EditHeader;
                    cpi.DispHeader = Sysabex_SharePointColumnProtector.ContentTypeAspx_DispHeader;
                    cpi.DisAllowHeader = Sysabex_SharePointColumnProtector.ContentTypeAspx_DisAllowHeader;
                    cpi.SetAllHeader = Sysabex_SharePointColumnProtector.ContentTypeAspx_SetAllHeader;
                    cpi.EditorClientIDItems = hidEditorClientIDItems.ClientID;
                    cpi.DisplayClientIDItems = hidDisplayClientIDItems.ClientID;
                    cpi.DenyClientIDItems = hidDenyClientIDItems.ClientID;
                    break;
                case ListItemType.Item :
                    cpi = (ColumnPermissionItem)ri.FindControl("ColumnPermissionItem");
                    cp = (ColumnPermission)e.Item.DataItem;
                    break;
                case ListItemType.AlternatingItem :
                    cpi = (ColumnPermissionItem)ri.FindControl("ColumnPermissionAlternatingItem");
                    cp = (ColumnPermission)e.Item.DataItem;
                    break;
            }
            // Row types not handled above leave cpi null and are skipped.
            if (cpi != null)
            {
                //Apply permissions (only set)
                cpi.ColumnPermission = cp;
                //Test trigger DataBind
                cpi.DataBind();
            }
        }
        #endregion
    }
}
