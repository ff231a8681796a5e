// Stand-in for SharePoint's web controls that the product derives from or places in its pages:
// plain ASP.NET controls that read the request's SPContext.
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Microsoft.SharePoint.WebControls
{
    public enum SPControlMode { Invalid, Display, Edit, New }

    public enum PermissionContext { CurrentList }

    public enum PermissionMode { Any }

    public class LayoutsPageBase : Page
    {
        public SPWeb Web
        {
            get { return SPContext.Current.Web; }
        }
    }

    public class EncodedLiteral : Literal
    {
        public EncodedLiteral()
        {
            Mode = LiteralMode.Encode;
        }
    }

    public class SPGridView : GridView
    {
    }

    /// <summary>
    /// An editable upLevelDiv whose text is posted back in a hidden field, and a checkNames link,
    /// in TableLayout.
    /// </summary>
    public class PeopleEditor : CompositeControl
    {
        HtmlGenericControl upLevelDiv;
        HiddenField hiddenSpanData;

        public PeopleEditor()
        {
            ShowButtons = true;
        }

        public bool ShowButtons { get; set; }
        public Table TableLayout { get; private set; }

        /// <summary>
        /// The accounts entered, separated by commas or semicolons, joined with commas.
        /// </summary>
        public string CommaSeparatedAccounts
        {
            get
            {
                EnsureChildControls();
                string accounts = string.Empty;
                foreach (string account in hiddenSpanData.Value.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (account.Trim().Length > 0)
                        accounts += (accounts.Length > 0 ? "," : string.Empty) + account.Trim();
                }
                return accounts;
            }
            set
            {
                EnsureChildControls();
                hiddenSpanData.Value = value;
            }
        }

        protected override void CreateChildControls()
        {
            Controls.Clear();
            TableLayout = new Table();
            TableRow row = new TableRow();
            TableLayout.Rows.Add(row);
            TableCell editorCell = new TableCell();
            row.Cells.Add(editorCell);
            upLevelDiv = new HtmlGenericControl("div");
            upLevelDiv.ID = "upLevelDiv";
            upLevelDiv.Attributes["contentEditable"] = "true";
            editorCell.Controls.Add(upLevelDiv);
            hiddenSpanData = new HiddenField();
            hiddenSpanData.ID = "hiddenSpanData";
            editorCell.Controls.Add(hiddenSpanData);
            TableCell buttonCell = new TableCell();
            row.Cells.Add(buttonCell);
            // The checkNames link gets no URL or script, so entries are never resolved in this
            // stub, unlike SharePoint's PeopleEditor, which checks the names it holds against the
            // directory.
            HyperLink checkNames = new HyperLink();
            checkNames.ID = "checkNames";
            checkNames.Text = "Check Names";
            buttonCell.Controls.Add(checkNames);
            Controls.Add(TableLayout);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.RegisterOnSubmitStatement(typeof(PeopleEditor), hiddenSpanData.ClientID,
                "document.getElementById('" + hiddenSpanData.ClientID + "').value = document.getElementById('" + upLevelDiv.ClientID + "').innerText;");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            upLevelDiv.InnerText = CommaSeparatedAccounts;
            base.Render(writer);
        }
    }

    /// <summary>
    /// A menu link with its icon, rendered only for users with Permissions on the current list.
    /// </summary>
    public class MenuItemTemplate : WebControl
    {
        public string Text { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string ClientOnClickNavigateUrl { get; set; }
        public SPBasePermissions Permissions { get; set; }
        public PermissionContext PermissionContext { get; set; }
        public PermissionMode PermissionMode { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            // Only Permissions on SPContext.Current.List is checked here; PermissionContext and
            // PermissionMode are ignored, unlike SharePoint's MenuItemTemplate, which uses them to
            // pick the object it trims against and whether any or all permissions are needed.
            if (!SPContext.Current.List.DoesUserHavePermissions(Permissions))
                return;
            // ClientOnClickNavigateUrl becomes a plain href in this stub, while SharePoint's menu
            // item goes to it from client script when the item is clicked.
            writer.AddAttribute(HtmlTextWriterAttribute.Href, ClientOnClickNavigateUrl);
            writer.AddAttribute(HtmlTextWriterAttribute.Title, Description);
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.AddAttribute(HtmlTextWriterAttribute.Src, ImageUrl);
            writer.AddAttribute(HtmlTextWriterAttribute.Alt, string.Empty);
            writer.RenderBeginTag(HtmlTextWriterTag.Img);
            writer.RenderEndTag();
            writer.WriteEncodedText(Text);
            writer.RenderEndTag();
        }
    }

    /// <summary>
    /// A control of an item form: the web, list and item of the request.
    /// </summary>
    public class FormComponent : Control
    {
        public SPWeb Web { get { return SPContext.Current.Web; } }
        public SPList List { get { return SPContext.Current.List; } }
        public Guid ListId { get { return List.ID; } }
        public SPListItem ListItem { get { return SPContext.Current.ListItem; } }

        protected static bool DisplayMode
        {
            get { return SPContext.Current.FormContext.FormMode == SPControlMode.Display; }
        }
    }

    /// <summary>
    /// One row per field of the item's content type (the list's first for a new item) that
    /// IsFieldExcluded keeps: the value in Display mode, an input otherwise.
    /// </summary>
    public class ListFieldIterator : FormComponent
    {
        protected override void CreateChildControls()
        {
            SPContentType contentType = ListItem.ContentType ?? List.ContentTypes[0];
            Controls.Add(new LiteralControl("<table class=\"ms-formtable\">"));
            foreach (SPField field in contentType.Fields)
            {
                if (IsFieldExcluded(field))
                    continue;
                string value = Convert.ToString(ListItem[field.InternalName]);
                Controls.Add(new LiteralControl("<tr><td class=\"ms-formlabel\">" + HttpUtility.HtmlEncode(field.Title) + "</td><td class=\"ms-formbody\">"));
                if (DisplayMode)
                {
                    Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(value)));
                }
                else
                {
                    // Every field that is not excluded is edited as a plain TextBox whose ID is
                    // the field's internal name, whereas SharePoint's ListFieldIterator renders a
                    // typed FormField for each field.
                    TextBox input = new TextBox();
                    input.ID = field.InternalName;
                    input.Text = value;
                    Controls.Add(input);
                }
                Controls.Add(new LiteralControl("</td></tr>"));
            }
            Controls.Add(new LiteralControl("</table>"));
        }

        protected virtual bool IsFieldExcluded(SPField field)
        {
            return field.Hidden;
        }
    }

    /// <summary>
    /// The name field of a folder item.
    /// </summary>
    public class FolderFormFields : FormComponent
    {
        protected override void Render(HtmlTextWriter writer)
        {
            if (ListItem.ContentType == null || !ListItem.ContentType.Id.ToString().StartsWith("0x0120"))
                return;
            string name = HttpUtility.HtmlEncode(Convert.ToString(ListItem["FileLeafRef"]));
            writer.Write("<div class=\"ms-folderformfields\">Name: " + (DisplayMode ? name : "<input name=\"FolderName\" value=\"" + name + "\" />") + "</div>");
        }
    }

    /// <summary>
    /// The created and modified line of a saved item.
    /// </summary>
    public class CreatedModifiedInfo : FormComponent
    {
        protected override void Render(HtmlTextWriter writer)
        {
            if (ListItem.ID == 0)
                return;
            writer.Write("<div class=\"ms-createdmodified\">");
            writer.WriteEncodedText(string.Format("Created at {0} by {1}; last modified at {2} by {3}", ListItem["Created"], ListItem["Author"], ListItem["Modified"], ListItem["Editor"]));
            writer.Write("</div>");
        }
    }

    /// <summary>
    /// Links to the list's views.
    /// </summary>
    public class ViewSelectorMenu : FormComponent
    {
        public SPView View { get { return SPContext.Current.View; } }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"ms-viewselector\">");
            foreach (SPView view in List.Views)
            {
                writer.Write("<a href=\"?List=" + ListId.ToString("B") + "&amp;View=" + view.ID.ToString("B") + "\">");
                writer.WriteEncodedText(view.Title);
                writer.Write("</a> ");
            }
            writer.Write("</div>");
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    public enum ViewType { Html, Grid, GridDatasheet }

    /// <summary>
    /// Renders its toolbar children and then the items of the request's view, as HTML or as a
    /// datasheet; a message, when set, replaces the items.
    /// </summary>
    public class ListViewWebPart : Panel
    {
        string message;
        string htmlView;

        public string ListName { get; set; }
        public ViewType ViewType { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            ListName = SPContext.Current.List.ID.ToString("B").ToUpper();
            ViewType = SPContext.Current.View.Type == "GRID" ? ViewType.Grid : ViewType.Html;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            htmlView = RenderView();
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            base.RenderContents(writer);
            if (message != null)
                writer.WriteEncodedText(message);
            else
                writer.Write(htmlView ?? RenderView());
        }

        string RenderView()
        {
            SPContext context = SPContext.Current;
            System.Text.StringBuilder html = new System.Text.StringBuilder("<table class=\"" + (ViewType == ViewType.Html ? "ms-listviewtable" : "ms-datasheet") + "\"><tr>");
            foreach (string field in context.View.ViewFields)
            {
                html.Append("<th>" + HttpUtility.HtmlEncode(context.List.Fields.GetFieldByInternalName(field).Title) + "</th>");
            }
            html.Append("</tr>");
            foreach (SPListItem item in context.List.Items)
            {
                html.Append("<tr>");
                foreach (string field in context.View.ViewFields)
                {
                    html.Append("<td>" + HttpUtility.HtmlEncode(Convert.ToString(item[field])) + "</td>");
                }
                html.Append("</tr>");
            }
            return html.Append("</table>").ToString();
        }
    }
}
