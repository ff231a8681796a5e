/*
 * Adds a menu item that, inside a list view web part, links to the column-permission admin page
 * for that list. OnLoad forces CreateChildControls, which walks up the control tree to the nearest
 * ListViewWebPart. Without one, the item is left unconfigured. With one, it requires ManageLists
 * on the current list and passes the list name and the current absolute URL as Source.
 */
using System;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Sysabex.SharePointColumnProtector.Business;
using Microsoft.SharePoint.Utilities;

namespace Sysabex.SharePointColumnProtector.WebControls
{
	public class AdminAction : MenuItemTemplate
	{
		protected override void OnLoad(EventArgs e)
		{
			//Forces the creation of ChildControls.
			EnsureChildControls();

			base.OnLoad(e);
		}
		protected override void CreateChildControls()
		{
			// Returning here skips permissions, text, icon and URL, and also skips
			// base.CreateChildControls.
			ListViewWebPart listViewWebPart = FindListView(Parent);
			if (listViewWebPart == null) {
				return;
			}

			Permissions = SPBasePermissions.ManageLists;
			PermissionContext = PermissionContext.CurrentList;
			PermissionMode = PermissionMode.Any;
			Text = Resources.Sysabex_SharePointColumnProtector.AdminAction_Text;
            Description = Resources.Sysabex_SharePointColumnProtector.AdminAction_Desc;
			ImageUrl = GlobalConstants.MenuActionIconUrl;

			SPWeb web = SPContext.Current.Web;
			string source = UrlHelper.GetAbsoluteUrl(Context, true);
			ClientOnClickNavigateUrl = UrlHelper.CreateQueryUrl(UrlHelper.GetServerRelativeUrl(web) + GlobalConstants.AdminPageUrl,
				new System.Collections.Generic.KeyValuePair<string, string>(GlobalConstants.QueryListKey, listViewWebPart.ListName),
				new System.Collections.Generic.KeyValuePair<string, string>(GlobalConstants.SourceKey, source));

			base.CreateChildControls();
		}

        /// <summary>
        /// Returns the control itself or its closest ListViewWebPart ancestor, or null at the root;
        /// a null argument throws.
        /// </summary>
        protected static ListViewWebPart FindListView(Control oParent)
		{
			if (oParent is ListViewWebPart) {
				return (ListViewWebPart)oParent;
			}
			else {
				if (oParent.Parent != null) {
					return FindListView(oParent.Parent);
				}
			}
			return null;
		}
	}
}
