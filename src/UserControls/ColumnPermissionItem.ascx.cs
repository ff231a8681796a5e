/*
 * Renders one row of a column-permission grid as a header, an item or an alternating item,
 * depending on the mode kept in the hidMode hidden field. DataBind shows the placeholder for that
 * mode, fills its people editors from the ColumnPermission, and stores the column ID and read-only
 * flag in hidden fields. On postback, the getters read values back from the editors of the current
 * mode. OnPreRender then wires the header editors to client-ID lists and hides the edit controls
 * of read-only columns. Mode must be set before DataBind or any mode-dependent getter is used.
 */
using System;
using System.Web;
using Sysabex.SharePointColumnProtector.Business;

namespace Sysabex.SharePointColumnProtector.UserControls
{
    public partial class ColumnPermissionItem : System.Web.UI.UserControl
    {
        /// <summary>
        /// A plain field, so it is not persisted across postbacks; after a postback, values come
        /// from the hidden fields and editors instead.
        /// </summary>
        private ColumnPermission _columnPermission;

        public string RequestMode 
        { 
            get 
            {
                // Looks three parents up for the container's own hidMode field, not this
                // control's. The cast throws if the control found is not a HiddenField, and a
                // missing control gives a null reference.
                var hidMode = (System.Web.UI.WebControls.HiddenField)this.Parent.Parent.Parent.FindControl("hidMode");
                return hidMode.Value;
            } 
        }

        public ColumnPermissionItemMode Mode
        {
            // The value is stored as the enum name, for example "Item". Enum.Parse throws while
            // hidMode is still empty, before Mode has been set.
            get { return (ColumnPermissionItemMode)Enum.Parse(typeof(ColumnPermissionItemMode), this.hidMode.Value); }
            set { this.hidMode.Value = value.ToString(); }
        }

        public string DisplayClientIDItems
        {
            get 
            {
                // Without a value in view state, the getter falls back to the ClientID of the
                // container's hidDisplayClientIDItems field. The Deny and Editor properties below
                // work the same way.
                if (this.ViewState["DisplayClientIDItemsKey"] == null)
                {
                    return this.Parent.Parent.Parent.FindControl("hidDisplayClientIDItems").ClientID;
                }
                return (string)this.ViewState["DisplayClientIDItemsKey"]; 
            }
            set 
            {
                // Only the first assignment is kept; later sets are ignored while view state
                // already holds a value.
                if (this.ViewState["DisplayClientIDItemsKey"] == null)
                {
                    this.ViewState["DisplayClientIDItemsKey"] = value;
                }
            }
        }
        
        public string DenyClientIDItems
        {
            get 
            {
                if (this.ViewState["DenyClientIDItemsKey"] == null)
                {
                    return this.Parent.Parent.Parent.FindControl("hidDenyClientIDItems").ClientID;
                }
                return (string)this.ViewState["DenyClientIDItemsKey"]; 
            }
            set 
            {
                if (this.ViewState["DenyClientIDItemsKey"] == null)
                {
                    this.ViewState["DenyClientIDItemsKey"] = value;
                }
            }
        }
        
        public string EditorClientIDItems
        {
            get 
            {
                if (this.ViewState["EditorClientIDItemsKey"] == null)
                {
                    return this.Parent.Parent.Parent.FindControl("hidEditorClientIDItems").ClientID;
                }
                return (string)this.ViewState["EditorClientIDItemsKey"]; 
            }
            set 
            {
                if (this.ViewState["EditorClientIDItemsKey"] == null)
                {
                    this.ViewState["EditorClientIDItemsKey"] = value;
                }
            }
        }
        
        /// <summary>
        /// These pass through the editors' text box client IDs. Item and alternating versions both
        /// exist, but only the placeholder for the current mode is made visible.
        /// </summary>
        public string DispItemTextBoxClientID
        {
            get { return perAllowDisp.TextBoxClientID; }
        }

        public string DispAlternatingItemTextBoxClientID
        {
            get { return perAlternatingAllowDisp.TextBoxClientID; }
        }

        public string EditItemTextBoxClientID
        {
            get { return perAllowEdit.TextBoxClientID; }
        }

        public string EditAlternatingItemTextBoxClientID
        {
            get { return perAlternatingAllowEdit.TextBoxClientID; }
        }

        public string DenyItemTextBoxClientID
        {
            get { return perDisAllow.TextBoxClientID; }
        }

        public string DenyAlternatingItemTextBoxClientID
        {
            get { return perAlternatingDisAllow.TextBoxClientID; }
        }

        public string CommaSeparatedEditValue
        {
            get
            {
                // Reads from the editor that belongs to the current mode; Header mode returns
                // null.
                switch (this.Mode)
                {
                    case ColumnPermissionItemMode.Item: return perAllowEdit.CommaSeparatedAccounts;
                    case ColumnPermissionItemMode.AlternatingItem: return perAlternatingAllowEdit.CommaSeparatedAccounts;
                }
                return null;
            }
        }

        public string CommaSeparatedDispValue
        {
            get
            {
                switch (this.Mode)
                {
                    case ColumnPermissionItemMode.Item: return perAllowDisp.CommaSeparatedAccounts;
                    case ColumnPermissionItemMode.AlternatingItem: return perAlternatingAllowDisp.CommaSeparatedAccounts;
                }
                return null;
            }
        }

        public string CommaSeparatedDenyValue
        {
            get
            {
                switch (this.Mode)
                {
                    case ColumnPermissionItemMode.Item: return perDisAllow.CommaSeparatedAccounts;
                    case ColumnPermissionItemMode.AlternatingItem: return perAlternatingDisAllow.CommaSeparatedAccounts;
                }
                return null;
            }
        }

        public string ColumnName
        {
            get
            {
                switch (this.Mode)
                {
                    // Header mode returns null here, even though DataBind writes the name into
                    // litColumnNameHeader.
                    case ColumnPermissionItemMode.Item: return litColumnName.Text;
                    case ColumnPermissionItemMode.AlternatingItem: return litAlternatingColumnName.Text;
                }
                return null;
            }
        }

        public Guid ColumnId
        {
            // Throws FormatException while hidColumnId is empty, that is, until DataBind has run
            // with a ColumnPermission.
            get { return new Guid(this.hidColumnId.Value); }
        }

        public string EditHeader
        {
            // Writes the same text to both the top and bottom header literals.
            set 
            {
                this.litEditHeader.Text = value;
                this.litEditBottomHeader.Text = value;
            }
        }

        public string DispHeader
        {
            set 
            {
                this.litDispHeader.Text = value;
                this.litDispBottomHeader.Text = value;
            }
        }
        public string DisAllowHeader
        {
            set
            {
                this.litDisAllowHeader.Text = value;
                this.litDisAllowBottomHeader.Text = value;
            }
        }
        public string SetAllHeader 
        { 
            set { this.litSetAllHeader.Text = value; } 
        }
        public bool ReadOnly
        {
            // Empty until DataBind has written hidReadOnly (it writes nothing without a
            // ColumnPermission), and then the column is not read-only.
            get { return hidReadOnly.Value.Length > 0 && bool.Parse(hidReadOnly.Value); }
        }

        public ColumnPermission ColumnPermission
        {
            get { return _columnPermission; }
            set { _columnPermission = value; }
        }

        public override void DataBind()
        {
            base.DataBind();
            // All three placeholders are hidden first, so only the one chosen below is shown. With
            // a null ColumnPermission the row renders none of them, and the hidden fields keep
            // whatever they held before.
            this.phAlternatingItem.Visible = false;
            this.phHeader.Visible = false;
            this.phItem.Visible = false;

            if (this.ColumnPermission == null)
            {
                return;
            }
            this.hidColumnId.Value = this.ColumnPermission.ColumnID.ToString();
            // bool.ToString writes "True" or "False", which the ReadOnly getter reads back with
            // bool.Parse.
            this.hidReadOnly.Value = this.ColumnPermission.ReadOnly.ToString();
            
            switch (this.Mode)
            {
                case ColumnPermissionItemMode.Item:
                    this.phItem.Visible = true;
                    this.perAllowDisp.CommaSeparatedAccounts = this.ColumnPermission.DisplayCommaSeparatedAccounts;
                    this.perAllowEdit.CommaSeparatedAccounts = this.ColumnPermission.EditCommaSeparatedAccounts;
                    this.perDisAllow.CommaSeparatedAccounts = this.ColumnPermission.DenyCommaSeparatedAccounts;
                    litColumnName.Text = this.ColumnPermission.ColumnName;
                    break;
                case ColumnPermissionItemMode.Header:
                    this.phHeader.Visible = true;
                    litColumnNameHeader.Text = this.ColumnPermission.ColumnName;
                    break;
                case ColumnPermissionItemMode.AlternatingItem:
                    this.phAlternatingItem.Visible = true;
                    this.perAlternatingAllowDisp.CommaSeparatedAccounts = this.ColumnPermission.DisplayCommaSeparatedAccounts;
                    this.perAlternatingAllowEdit.CommaSeparatedAccounts = this.ColumnPermission.EditCommaSeparatedAccounts;
                    this.perAlternatingDisAllow.CommaSeparatedAccounts = this.ColumnPermission.DenyCommaSeparatedAccounts;
                    litAlternatingColumnName.Text = this.ColumnPermission.ColumnName;
                    break;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Only the header row's editors get the client-ID lists, taken from view state or from
            // the container's hidden fields.
            if (this.Mode == ColumnPermissionItemMode.Header)
            {
                this.perAllowEditHeader.ClientIDItems = EditorClientIDItems;
                this.perAllowDispHeader.ClientIDItems = DisplayClientIDItems;
                this.perDisAllowHeader.ClientIDItems = DenyClientIDItems;
            }
            // Read-only columns hide the edit section in both the item and alternating layouts.
            this.phEditAlternatingItem.Visible = !ReadOnly;
            this.phEditItem.Visible = !ReadOnly;
        }
    }
}
