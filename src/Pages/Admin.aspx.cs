/*
 * Application page that switches column protection per content type for one list. OnInit reads the
 * list id from the request. Page_Load sends users without ManageLists to the access-denied page
 * and, on first load only, loads, synchronizes and binds the content types. The turn-all links,
 * the per-row switch and the reset button each build a fresh ContentTypeManager, apply their
 * change and rebind the grid. OnPreRender fills in the localized texts and disables the turn-all
 * links once the trial has expired.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using System.Web.UI.WebControls;
using Sysabex.SharePointColumnProtector.Business;
using Microsoft.SharePoint.Utilities;

namespace Sysabex.SharePointColumnProtector.Pages
{
    public class Admin : LayoutsPageBase
    {
        #region Fields (10) 

        protected Button BtnResetSettings;
        protected EncodedLiteral litPageDesc;
        protected EncodedLiteral litPageSectionTitle;
        protected EncodedLiteral litPageShortDesc;
        protected EncodedLiteral litPageTitle;
        protected EncodedLiteral litPageTopTitle;
        protected LinkButton lbnTurnOffAll;
        protected LinkButton lbnTurnOnAll;
        protected SPGridView sgvContentTypeList;

        private Guid _listID;
        #endregion Fields 
        #region Properties (3) 

        protected SPList list;
        /// <summary>
        /// Caches the trial result for the request, so Trial.Expired runs at most once per page
        /// instance.
        /// </summary>
        private bool? _valid = null;

        protected bool Valid
        {
            get
            {
                if (_valid == null)
                    _valid = !Trial.Expired(Page);
                return (bool)_valid;
            }
        }
        public string listUrl;

        #endregion Properties 

        #region Methods (9) 

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            _listID = UrlHelper.GetListID(Request);
            // Resolved in OnInit so that Page_Load and every event handler can use list.
            list = Web.Lists[_listID];

            
        }

        protected void lbnTurnAll_Click(object sender, EventArgs e)
        {
            LinkButton lbn = (LinkButton)sender;
            // Each turn-all link's CommandArgument must parse with bool.Parse ("true" or "false").
            // The same value sets every content type's availability and the manager's Enabled
            // flag.
            bool settingON = bool.Parse(lbn.CommandArgument);
            ContentTypeManager ctm = new ContentTypeManager(this.Web, _listID);
            ctm.LoadConfiguration();
            ctm.UpdateAvailablity(settingON);

            ctm.Enabled = settingON;            
            // Loads again after the writes so the grid shows the stored state.
            ctm.LoadConfiguration();
            BindList(ctm);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!this.list.DoesUserHavePermissions(Microsoft.SharePoint.SPBasePermissions.ManageLists))
            {
                SPUtility.Redirect("AccessDenied.aspx", SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, this.Context);
            }

            // On postback the grid is not rebound here. Each event handler rebinds after making
            // its change.
            if (IsPostBack)
                return;

            ContentTypeManager ctm = new ContentTypeManager(this.Web, _listID);
            ctm.LoadConfiguration();
            ctm.Synchronize();

            BindList(ctm);
        }

        private void BindList(ContentTypeManager ctm)
        {
            // Headers are set by position, so the grid needs at least two columns: name first,
            // status second.
            sgvContentTypeList.Columns[0].HeaderText = Resources.Sysabex_SharePointColumnProtector.AdminAspx_sgvContentTypeList_NameHeader;
            sgvContentTypeList.Columns[1].HeaderText = Resources.Sysabex_SharePointColumnProtector.AdminAspx_sgvContentTypeList_StatusHeader;
            sgvContentTypeList.DataSource = ctm.ContentTypes;
            sgvContentTypeList.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            litPageDesc.Text = Resources.Sysabex_SharePointColumnProtector.AdminAspx_litPageDesc;
            litPageShortDesc.Text = Resources.Sysabex_SharePointColumnProtector.AdminAspx_litPageShortDesc;
            litPageTitle.Text = Resources.Sysabex_SharePointColumnProtector.AdminAspx_litPageTitle;
            litPageTopTitle.Text = Resources.Sysabex_SharePointColumnProtector.AdminAspx_litPageTitle;
            litPageSectionTitle.Text = Resources.Sysabex_SharePointColumnProtector.AdminAspx_litPageTitle;
            this.lbnTurnOffAll.ToolTip = Resources.Sysabex_SharePointColumnProtector.AdminAspx_lbnTurnOffAllToolTip;
            this.lbnTurnOnAll.ToolTip = Resources.Sysabex_SharePointColumnProtector.AdminAspx_lbnTurnOnAllToolTip;
            this.lbnTurnOffAll.Text = Resources.Sysabex_SharePointColumnProtector.AdminAspx_lbnTurnOffAllText;
            this.lbnTurnOnAll.Text = Resources.Sysabex_SharePointColumnProtector.AdminAspx_lbnTurnOnAllText;
            this.BtnResetSettings.Text = Resources.Sysabex_SharePointColumnProtector.AdminAspx_BtnResetSettings_Text;
            // When the confirm dialog returns false, the click is cancelled and
            // BtnResetSettings_Click does not run.
            BtnResetSettings.Attributes.Add("OnClick", "javascript:return confirm('" + Resources.Sysabex_SharePointColumnProtector.AdminAspx_BtnResetSettings_Confirmation + "');");

            // Only the turn-all links follow Valid. The per-row switch and reset are not gated
            // here.
            this.lbnTurnOffAll.Enabled = Valid;
            this.lbnTurnOnAll.Enabled = Valid;
        }

        protected void sgvContentTypeList_OnRowCommand(object sender, GridViewCommandEventArgs e)
        {
            if (e.CommandName != "SwitchPermissions")
                return;

            ContentTypeManager ctm = new ContentTypeManager(this.Web, _listID);
            ctm.LoadConfiguration();
            LinkButton lbn = (LinkButton)e.CommandSource;
            // The direction comes from the link's text. For example, when Available is false the
            // row shows the off action text, the comparison matches, and settingON is true,
            // turning the type on. Any other text turns it off.
            bool settingON = string.Compare(lbn.Text, Resources.Sysabex_SharePointColumnProtector.ContentType_AvailableOffActionText, true) == 0;
            // The row's CommandArgument carries the content type id.
            ctm.UpdateAvailablity(e.CommandArgument.ToString(), settingON);
            ctm.LoadConfiguration();
            // SetEnabled runs after the reload, so it sees the updated availability.
            ctm.SetEnabled(settingON);
            BindList(ctm);
        }

        protected void BtnOk_Click(object sender, EventArgs e)
        {
            // With UseSource, a Source value in the query string takes precedence over the web
            // URL.
            SPUtility.Redirect(Web.Url, SPRedirectFlags.UseSource, this.Context);
        }

        protected void BtnResetSettings_Click(object sender, EventArgs e)
        {
            ContentTypeManager ctm = new ContentTypeManager(this.Web, _listID);
            // Enabled is cleared after the reset. LoadConfiguration is not called before binding,
            // so the grid shows whatever ContentTypes holds after ResetSettings.
            ctm.ResetSettings();
            ctm.Enabled = false;
            BindList(ctm);
        }

        protected string GetNavigateUrl(string contentTypeId)
        {
            // The current absolute URL is passed as the Source parameter, so the content type page
            // can return here.
            string source = UrlHelper.GetAbsoluteUrl(Web, this.Context, true);
            return UrlHelper.CreateQueryUrl(
                UrlHelper.GetServerRelativeUrl(this.Web) + GlobalConstants.ContentTypeAspxRelativeUrl,
                new KeyValuePair<string, string>(GlobalConstants.QueryListKey, _listID.ToString()),
                new KeyValuePair<string, string>(GlobalConstants.ContentTypeIdKey, contentTypeId),
                new KeyValuePair<string, string>(GlobalConstants.SourceKey, source));
        }

        #endregion Methods 
    }
}
