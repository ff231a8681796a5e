/*
 * Replaces the list view selector menu. When the feature is active, the trial has not expired and
 * the list's manager is enabled, a view that ContentTypeManager disallows for the current user is
 * switched out of grid mode and shown with a no-permission message at PreRender. In every other
 * case it only runs the base OnLoad. The list view web part is reached eight parents up, and its
 * private htmlView and message fields are set through reflection.
 */
using System.Web.UI.WebControls;
using System.Reflection;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Sysabex.SharePointColumnProtector.Business;
using System.Web.UI;
using System;

namespace Sysabex.SharePointColumnProtector.WebControls
{
    public class ViewSelector : ViewSelectorMenu
    {
        #region Constants (1) 

        private const string _showInGridQSKey = "ShowInGrid";
        /// <summary>
        /// Reset to false on each protected load before the query string is read.
        /// </summary>
        bool _showInGrid;

        #endregion Constants 
        #region Methods (2) 

        // Protected Methods (2) 

        protected override void OnLoad(System.EventArgs e)
        {
            if (!FeatureHelper.ScpFeatureActivated(SPContext.Current))
            {
                base.OnLoad(e);
                return;
            }
            if (Trial.Expired())
            {
                base.OnLoad(e);
                return;
            }

            ContentTypeManager ctm = new ContentTypeManager(this.Web, this.ListId);
            if (!ctm.Enabled)
            {
                base.OnLoad(e);
                return;
            }

            ctm.LoadConfiguration();
            _showInGrid = false;
            bool showInGridQS;
            // Only a ShowInGrid value that parses as true turns grid display on. A missing,
            // unparsable or false value leaves it false.
            if (Page.Request.QueryString[_showInGridQSKey] != null
                && bool.TryParse(Page.Request.QueryString[_showInGridQSKey], out showInGridQS))
            {
                if (showInGridQS)
                {
                    _showInGrid = showInGridQS;
                }
            }

            if(ctm.ViewDisallowed(this.View, SPContext.Current.Web.CurrentUser, _showInGrid))

            {
                // The PreRender handler goes on the same eighth ancestor that is cast to
                // ListViewWebPart below, so both depend on that fixed nesting.
                this.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent.PreRender += new EventHandler(ViewSelector_PreRender);
                ListViewWebPart lvwp = this.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent as ListViewWebPart;
                if (lvwp.ViewType == ViewType.Grid || lvwp.ViewType == ViewType.GridDatasheet)
                {
                    // Only grid and datasheet views are switched to HTML here, and the private
                    // htmlView field is set to null by reflection.
                    lvwp.ViewType = ViewType.Html;
                    FieldInfo htmlView = lvwp.GetType().GetField("htmlView", BindingFlags.NonPublic | BindingFlags.Instance);
                    htmlView.SetValue(lvwp, null);
                }
            }

            // Every path through OnLoad ends in the base OnLoad, which here runs after the web
            // part changes.
            base.OnLoad(e);
        }

        protected void ViewSelector_PreRender(object sender, EventArgs e)
        {

            ListViewWebPart lvwp = this.Parent.Parent.Parent.Parent.Parent.Parent.Parent.Parent as ListViewWebPart;
            lvwp.ViewType = ViewType.Html;
            // GetField returns null when the named private field does not exist on the web part's
            // type, and SetValue on that null then throws.
            FieldInfo fi = lvwp.GetType().GetField("message", BindingFlags.NonPublic | BindingFlags.Instance);
            fi.SetValue(lvwp, Resources.Sysabex_SharePointColumnProtector.ViewSelector_NoPermissionsText);
            FieldInfo htmlView = lvwp.GetType().GetField("htmlView", BindingFlags.NonPublic | BindingFlags.Instance);
            htmlView.SetValue(lvwp, null);
        }

        #endregion Methods 
    }
}
