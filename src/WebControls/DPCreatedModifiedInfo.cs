namespace Sysabex.SharePointColumnProtector.WebControls
{
    using System;
    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Administration;
    using Microsoft.SharePoint.WebControls;
    using Sysabex.SharePointColumnProtector.Business;

    /// <summary>
    /// Manipulates the SharePoint CreatedModifiedInfo webcontrol to support the column permission feature
    /// </summary>
    public sealed class DPCreatedModifiedInfo : FormComponent
    {
        #region -- class members --

        private Boolean _visible;
        private CreatedModifiedInfo _baseCMI;

        #endregion
        #region -- properties --

        /// <summary>
        /// Stored only; this value is not read in the code shown, and the CreatedModifiedInfo
        /// child's visibility is set separately in OnPreRender.
        /// </summary>
        public Boolean Visible
        {
            get
            {
                return this._visible;
            }
            set
            {
                _visible = value;
            }
        }
        
        #endregion
        #region -- event overrides --

        /// <summary>
        /// Register child controls here
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The built-in control is wrapped so the column protector can hide it while SharePoint
            // still renders it normally.
            _baseCMI = new CreatedModifiedInfo();
            this.Controls.Add(_baseCMI);
        }

        /// <summary>
        /// Logic executed before render phase
        /// Here we evaluate the permissions of the current item
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            //Due to no access to the base WebControl, we have to implement some code again
            //ContentTypeId
            String contentTypeId;
            // A ContentTypeID in the query string takes precedence on a new form; otherwise the
            // item's content type is used, or the list's first content type when the item has none.
            if (Page.Request.QueryString["ContentTypeID"] == null || SPContext.Current.FormContext.FormMode != SPControlMode.New)
            {
                if (this.ListItem.ContentType == null)
                {
                    contentTypeId = this.List.ContentTypes[0].Id.ToString();
                }
                else
                {
                    contentTypeId = this.ListItem.ContentType.Id.ToString();
                }
            }
            else
            {
                contentTypeId = Page.Request.QueryString["ContentTypeID"];
            }

            SPUser currentUser = SPContext.Current.Web.CurrentUser;
            ContentTypeManager ctm = new ContentTypeManager(this.Web, this.ListId, contentTypeId);
            if (ctm.Enabled && ctm.ContentType != null)
            {
                // Visibility follows the display permission of the built-in Created field, so
                // users who may not see Created do not see the created and modified info either.
                SPField created = this.List.Fields[new Guid(GlobalConstants.CreatedFieldId)];
                // When the manager is not enabled or holds no such content type, the child keeps its default visibility.
                this._baseCMI.Visible = ctm.Display(created, currentUser);
            }
        }

        #endregion
    }
}
