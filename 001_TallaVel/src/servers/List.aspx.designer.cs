public partial class servers_List
{
    protected global::System.Web.UI.WebControls.Literal Servers;
    protected global::controls_FormButton Finish;
}
