using Sysabex.SharePointColumnProtector.Business;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System;
using Sysabex.SharePointColumnProtector.Resources;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI;

namespace Sysabex.SharePointColumnProtector.WebControls
{
    /// <summary>
    /// Overrides the list form iterator to add the functionality of field level security.
    /// </summary>
    public class ListFormIterator : ListFieldIterator
    {
        #region Variable Declarations
        ContentTypeManager manager;
        SPUser user;
        bool enabled;
        private bool showTrialMessage = true;
        #endregion

        #region Overriden Methods
        /// <summary>
        /// Overrides the CreateChildControls method.  Child controls are field controls that are being displayed.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Content type id whose rules drive this form: a valid ContentTypeID query value
            // in new mode, else the item's own type, else the list's first type.
            string contentTypeID = null;
            //code for supporting Content Type ID querystring; it must name a content type of this list
            string requestedContentTypeID = Page.Request.QueryString["ContentTypeID"];
            // Only a new item takes the query value; a viewed or edited item is always judged by
            // its own content type.
            if (requestedContentTypeID != null && SPContext.Current.FormContext.FormMode == SPControlMode.New)
            {
                SPContentType requestedContentType = GetListContentType(requestedContentTypeID);
                if (requestedContentType != null)
                {
                    contentTypeID = requestedContentType.Id.ToString();
                }
            }
            if (contentTypeID == null)
            {
                if (this.ListItem.ContentType == null)
                {
                    // A new item has no content type yet, so the list's first (default) content
                    // type is used.
                    contentTypeID = this.List.ContentTypes[0].Id.ToString();
                }
                else
                {
                    contentTypeID = this.ListItem.ContentType.Id.ToString();
                }
            }
            user = SPContext.Current.Web.CurrentUser;
            // When the feature is off, manager stays null and IsFieldExcluded returns before
            // touching it.
            enabled = FeatureHelper.ScpFeatureActivated(SPContext.Current);
            if (enabled)
            {
                manager = new ContentTypeManager(Web, this.ListId, contentTypeID);
                if (manager.Enabled)
                {
                    // Despite its name, showTrialMessage ends up true when the licence is invalid,
                    // and then field rules are skipped.
                    showTrialMessage = Trial.Expired();
                }
            }
            // The state above must be set before the base call, because building the child
            // controls calls IsFieldExcluded for each field.
            base.CreateChildControls();
        }

        /// <summary>
        /// Overrides the IsFieldExcluded Method.  Impliments the basis for field level security.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        protected override bool IsFieldExcluded(SPField field)
        {
            if (base.IsFieldExcluded(field))
            {
                return true;
            }
            if (!enabled)
            { //if the Content Type Level Protection is disabled
                return base.IsFieldExcluded(field);
            }
            // List-level field permissions are checked before the content type rules and can hide
            // a field even when those rules are off.
            WBFieldPermissions wbFieldPermissions = new WBFieldPermissions(ListItem);
            if (SPContext.Current.FormContext.FormMode == SPControlMode.Display &&
                !wbFieldPermissions.IsListFieldDisplayAllowed(field.InternalName))
            {
                return true;
            }
            if (SPContext.Current.FormContext.FormMode == SPControlMode.Edit &&
                !wbFieldPermissions.IsListFieldEditAllowed(field.InternalName))
            {
                return true;
            }

            //if the Content Type Level Protection is not exist or the available checkbox in the SCP configuration is not checked or the trial period is expired
            if (!manager.Enabled || !manager.Exists || !manager.ContentTypeAvailable || showTrialMessage)
            {
                return base.IsFieldExcluded(field);
            }

            switch (SPContext.Current.FormContext.FormMode)
            {
                case SPControlMode.Display:
                    // In display mode a field is shown if the user has display rights; otherwise
                    // it is still shown when the user has edit rights, through the check below.
                    if (manager.Display(field, user))
                        return false;
                    break;
                default:
                    break;
            }

            // In edit and new mode only edit rights count; without them the field is left out of
            // the form.
            return !manager.Edit(field, user);
        }
        #endregion

        private SPContentType GetListContentType(string contentTypeId)
        {
            try
            {
                // An id that is malformed or names no content type of this list throws
                // ArgumentException, which is turned into null so the caller falls back.
                return this.List.ContentTypes[new SPContentTypeId(contentTypeId)];
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
