/*
 * Wraps a FolderFormFields child control and, just before rendering, decides whether it shows.
 * Visibility is decided in order: feature activation, then the user's display or edit permission
 * on the FileLeafRef field for the current form mode, then ContentTypeManager rules.
 */
using System;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using Sysabex.SharePointColumnProtector.Business;

namespace Sysabex.SharePointColumnProtector.WebControls
{
    public class DPFolderFormFields : FormComponent
    {
        /// <summary>
        /// Visible reads and writes this field, so CreateChildControls must have run first.
        /// </summary>
        private FolderFormFields folderFormFields;

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            folderFormFields = new FolderFormFields();

            Controls.Add(folderFormFields);
        }

        public bool Visible
        {
            get { return folderFormFields.Visible; }
            set { folderFormFields.Visible = value; }
        }

        private SPUser user;
        /// <summary>
        /// Reads the current web's user on first access and caches it for later calls.
        /// </summary>
        private SPUser User
        {
            get
            {
                if (user == null)
                {
                    user = SPContext.Current.Web.CurrentUser;
                }

                return user;
            }
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // A control already hidden stays hidden, since none of the later checks run.
            if (!Visible) return;

            if (!FeatureHelper.ScpFeatureActivated(SPContext.Current))
                return;

            SPField fileLeafRefFld = List.Fields.GetFieldByInternalName("FileLeafRef");

            WBFieldPermissions perm = new WBFieldPermissions(ListItem);

            if (SPContext.Current.FormContext.FormMode == SPControlMode.Display)
            {
                // If user doesn't have access to this field, hide the editor.
                // Better not to expose internal details of any sort
                if (!perm.IsListFieldDisplayAllowed(fileLeafRefFld.InternalName))
                {
                    this.Visible = false;
                    return;
                }
            }
            else if (SPContext.Current.FormContext.FormMode == SPControlMode.Edit)
            {
                // If user doesn't have access to this field, hide the editor.
                // Better not to expose internal details of any sort
                if (!perm.IsListFieldEditAllowed(fileLeafRefFld.InternalName))
                {
                    this.Visible = false;
                    return;
                }
            }


            // Each return below leaves Visible as it is, which is still true here because the
            // permission checks passed.
            var ctm = new ContentTypeManager(Web, ListId, "0x0120");

            if (!ctm.Enabled || Trial.Expired() || !ctm.ContentTypeAvailable) return;


            // In display mode, if Display returns false, the result falls through to Edit below.
            if (SPContext.Current.FormContext.FormMode == SPControlMode.Display && ctm.Display(fileLeafRefFld, User))
            {
                this.Visible = true;
                return;
            }


            // Reached in edit mode, in any other form mode, or in display mode when Display
            // refused.
            this.Visible = ctm.Edit(fileLeafRefFld, User);

        }

    }
}
