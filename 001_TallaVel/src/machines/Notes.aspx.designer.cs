public partial class machines_Notes
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnMachine;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl spnServer;
    protected global::System.Web.UI.WebControls.Literal txtNotesValue;
    protected global::controls_FormButton SaveSettings;
    protected global::System.Web.UI.WebControls.Literal PageError;
}
