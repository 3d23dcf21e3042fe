/*
 * Builds an HTML error block with a Details link that shows or hides the description div through a
 * client-side toggleDisplay function.
 */
namespace Hyper
{
    public static class Web
    {
		public static string ErrorMessage( string error, string description )
		{
            string output;
            output = "<div class=error>" + error + "</div>" +
                "<a href=# onclick=\"toggleDisplay('errorDescription'); return false;\">Details</a><br>\n" +
                "<div id=errorDescription style='display: none'>" + description + "</div>\n";
            return output;
        }
    }
}
