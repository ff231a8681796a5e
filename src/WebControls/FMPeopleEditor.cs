/*
 * Extends the people picker with up to three header buttons placed before the check-names control.
 * A set-all link copies this picker's text into other pickers, a copy-permissions button appends
 * the members of the current list's role assignments, and an add-authenticated-users link appends
 * that account in the browser. CreateChildControls builds the buttons and registers the two client
 * functions. Render attaches their onclick handlers, so ShowHeader and ClientIDItems must be set
 * before rendering. Set-all and copy-permissions exist only when ShowHeader is true;
 * add-authenticated-users is always created, and its visibility follows ShowButtons.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.SharePoint;
using System.Web.UI.WebControls;
using System.Security.Principal;
using System.Web;
using Sysabex.SharePointColumnProtector.Business;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;

namespace Sysabex.SharePointColumnProtector.WebControls
{
    public class FMPeopleEditor : Microsoft.SharePoint.WebControls.PeopleEditor
    {
        #region Fields (6) 

        private bool _showHeader;
        private string _textBoxClientId;
        private HyperLink _linkSetAll;
        /// <summary>
        /// Client ids of the destination pickers, joined by ";#", which the SetAll script splits.
        /// For example "a;#b" targets elements a and b.
        /// </summary>
        private string _clientIDItems;
        private HyperLink _linkAddAuthUsers;
        private ImageButton _linkCopyPermissions;

        #endregion Fields 

        #region Properties (3) 

        public string ClientIDItems
        {
            get { return _clientIDItems; }
            set { _clientIDItems = value; }
        }

        public bool ShowHeader
        {
            get { return _showHeader; }
            set { _showHeader = value; }
        }

        public string TextBoxClientID
        {
            get
            {
                // Resolved on first read and cached. If TableLayout is still null, an empty string
                // is cached and kept on later reads, even after the layout exists.
                if (_textBoxClientId == null)
                {
                    if (base.TableLayout == null)
                    {
                        _textBoxClientId = string.Empty;
                    }
                    else
                    {
                        _textBoxClientId = this.TableLayout.FindControl("upLevelDiv").ClientID;
                    }
                }
                return _textBoxClientId;
            }
        }

        #endregion Properties 

        #region Methods (6) 

        // Protected Methods (1) 

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Requires the base control to contain a "checkNames" control whose parent is a
            // TableCell.
            TableCell cellCheck = this.TableLayout.FindControl("checkNames").Parent as TableCell;

            PlaceHolder plc = new PlaceHolder();
            this.CreateSetAllHeader(plc);
            this.CreateCopyPermissionsHeader(plc);
            this.CreateAddAuthenticatedUsersHeader(plc);
            // Inserting at index 0 makes the new buttons render before the cell's existing
            // content. Their order follows the three calls above: set-all, copy permissions, add
            // authenticated users.
            cellCheck.Controls.AddAt(0, plc);

            if (!this.Page.ClientScript.IsClientScriptBlockRegistered("FMPeopleEditorScript"))
            {
                // Builds the client functions shared by all picker instances. The last argument of
                // the registration call below makes ASP.NET wrap the text in script tags.
                StringBuilder sb = new StringBuilder("function SetAll(sourceClientID, destinationClientIDList){");
                sb.AppendLine();
                sb.AppendLine("var source = document.getElementById(sourceClientID);");
                sb.AppendLine("if(source == null)");
                sb.AppendLine("     return;");
                sb.AppendLine("var destination = document.getElementById(destinationClientIDList);");
                sb.AppendLine("if(destination == null)");
                sb.AppendLine("     return;");

                // SetAll copies the source element's innerText into each destination id found in
                // the split list and skips ids that have no element.
                sb.AppendLine("var crtIdDelmiter = \";#\";");
                sb.AppendLine("var controls = destination.value.split(crtIdDelmiter);");
                sb.AppendLine("var controlsCount = controls.length;");
                sb.AppendLine("for(var i=0; i<controlsCount; i++)");
                sb.AppendLine("{");
                sb.AppendLine("     var controlID = controls[i];");
                sb.AppendLine("     var control = document.getElementById(controlID);");
                sb.AppendLine("     if(control == null)");
                sb.AppendLine("         continue;");
                sb.AppendLine("     control.innerText=source.innerText;");
                sb.AppendLine("}}");

                sb.AppendLine();
                sb.AppendLine("function AddAuthenticatedUsers(controlId, value){");
                sb.AppendLine(" var control = document.getElementById(controlId);");
                sb.AppendLine(" if(control == null)");
                sb.AppendLine("     return;");
                // Appends the value only when its lower-cased form is not already a substring of
                // the lower-cased text, adding "; " when text exists. For example, text "alice"
                // plus value "bob" gives "alice; bob", and a second call leaves it unchanged.
                sb.AppendLine(" var oldValue = control.innerText.toLowerCase();");
                sb.AppendLine(" var newValue = value.toLowerCase();");
                sb.AppendLine(" if(oldValue.indexOf(newValue) == -1){");
                sb.AppendLine("     if(oldValue.length > 0)");
                sb.AppendLine("         value = '; ' + value;");
                sb.AppendLine("     control.innerText += value;");
                sb.AppendLine("}}");

                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "FMPeopleEditorScript", sb.ToString(), true);
            }
        }

        // Private Methods (4) 

        private void CreateAddAuthenticatedUsersHeader(Control placeHolderControl)
        {
            this._linkAddAuthUsers = new HyperLink();
            this._linkAddAuthUsers.ID = "linkAddAuthUsers";
            this._linkAddAuthUsers.ImageUrl = GlobalConstants.MemberDownloadIconUrl;
            // The mouse handlers only change the status bar and cursor. The link has no URL, and
            // the click action is attached in Render.
            this._linkAddAuthUsers.Attributes.Add("onmouseover", "self.status='javascript:'; this.style.cursor='pointer'; return true;");
            this._linkAddAuthUsers.Attributes.Add("onmouseout", "self.status=''; this.style.cursor='default'; return true ;");
            // The tooltip comes from SharePoint's "wss" global resources, not from this project's
            // resource file.
            this._linkAddAuthUsers.ToolTip = HttpContext.GetGlobalResourceObject("wss", "permsetup_addauthtitle").ToString();
            // Visibility follows ShowButtons, not ShowHeader, so this link can appear without the
            // other two.
            this._linkAddAuthUsers.Visible = this.ShowButtons;
            placeHolderControl.Controls.Add(this._linkAddAuthUsers);
            LiteralControl l = new LiteralControl(SPHttpUtility.NoEncode(SPResource.GetString("PickerSpace")));
            l.ID = "psLinkAddAuthUsers";
            placeHolderControl.Controls.Add(l);
        }

        private void CreateCopyPermissionsHeader(Control placeHolderControl)
        {
            // Nothing is added when ShowHeader is false, and _linkCopyPermissions then stays null.
            PlaceHolder plc = new PlaceHolder();
            if (this.ShowHeader)
            {
                this._linkCopyPermissions = new ImageButton();
                this._linkCopyPermissions.ID = "linkCopyPermissions";
                this._linkCopyPermissions.ImageUrl = GlobalConstants.CopyPermissionsIconUrl;
                this._linkCopyPermissions.Attributes.Add("onmouseover", "self.status='javascript:'; this.style.cursor='pointer'; return true;");
                this._linkCopyPermissions.Attributes.Add("onmouseout", "self.status=''; this.style.cursor='default'; return true;");
                this._linkCopyPermissions.ToolTip = Resources.Sysabex_SharePointColumnProtector.FMPeopleEditor_LinkCopyPermissionsToolTip;
                // Unlike the other two links, which act only in the browser, this button posts
                // back and runs LinkCopyPermissions_Click on the server.
                this._linkCopyPermissions.Click += new ImageClickEventHandler(LinkCopyPermissions_Click);
                plc.Controls.Add(this._linkCopyPermissions);
                LiteralControl l = new LiteralControl(SPHttpUtility.NoEncode(SPResource.GetString("PickerSpace")));
                l.ID = "psLinkCopyPermissions";
                plc.Controls.Add(l);
                placeHolderControl.Controls.Add(plc);
            }
        }

        private void CreateSetAllHeader(Control placeHolderControl)
        {
            PlaceHolder plc = new PlaceHolder();
            if (this.ShowHeader)
            {
                this._linkSetAll = new HyperLink();
                this._linkSetAll.ID = "linkSetAll";
                this._linkSetAll.ImageUrl = GlobalConstants.CheckAllIconUrl;
                this._linkSetAll.Attributes.Add("onmouseover", "self.status='javascript:'; this.style.cursor='pointer'; return true;");
                this._linkSetAll.Attributes.Add("onmouseout", "self.status=''; this.style.cursor='default'; return true;");
                this._linkSetAll.ToolTip = Resources.Sysabex_SharePointColumnProtector.FMPeopleEditor_LinkSetAllToolTip;
                plc.Controls.Add(this._linkSetAll);
                LiteralControl l = new LiteralControl(SPHttpUtility.NoEncode(Resources.Sysabex_SharePointColumnProtector.FMPeopleEditor_LinkAllShift));
                l.ID = "psLinkAllShift";
                plc.Controls.Add(l);
                LiteralControl l1 = new LiteralControl(SPHttpUtility.NoEncode(SPResource.GetString("PickerSpace")));
                l1.ID = "psLinkSetAll";
                plc.Controls.Add(l1);
                placeHolderControl.Controls.Add(plc);
            }
        }

        private void LinkCopyPermissions_Click(object sender, ImageClickEventArgs e)
        {
            // Uses the list from SPContext, so the picker must sit on a page that has list
            // context.
            SPList list = SPContext.Current.List;
            foreach (SPRoleAssignment roleAssignment in list.RoleAssignments)
            {
                RoleAssignment ra = new RoleAssignment(roleAssignment);
                // Each comma-separated name is compared whole, so a name contained inside a longer
                // login is still added.
                if (Array.IndexOf(base.CommaSeparatedAccounts.Split(','), ra.LoginName) < 0)
                {
                    // Array.IndexOf uses default string equality, so the match is case-sensitive:
                    // "Team" and "team" both end up in the list.
                    base.CommaSeparatedAccounts = base.CommaSeparatedAccounts + "," + ra.LoginName;
                }
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Reads the field rather than re-checking controls, because _linkSetAll exists only
            // when ShowHeader was true at CreateChildControls.
            if (_showHeader)
            {
                _linkSetAll.Attributes.Add("onclick", "SetAll('" + TextBoxClientID + "', '" + ClientIDItems + "')");
            }

            // Translates the well-known Authenticated Users SID into the server's local account
            // name rather than using fixed text.
            SecurityIdentifier security = new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null);
            string authenticatedUser = security.Translate(typeof(NTAccount)).Value;
            // Backslashes are doubled so that a domain\name value survives inside the
            // single-quoted JavaScript literal. A\B becomes A\\B in the script, which the browser
            // reads back as A\B.
            authenticatedUser = authenticatedUser.Replace(@"\", @"\\");
            _linkAddAuthUsers.Attributes.Add("onclick",
                "AddAuthenticatedUsers('" + TextBoxClientID + "', '" + authenticatedUser + "');");
            base.Render(writer);
        }

        #endregion Methods 
    }
}
