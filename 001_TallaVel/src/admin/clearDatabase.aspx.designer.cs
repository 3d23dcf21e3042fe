public partial class admin_clearDatabase
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
