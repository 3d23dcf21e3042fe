/*
 * Streams a JPEG thumbnail of the machine named by the ServerName and ConfigID query values. When
 * Data.GetThumbnail returns null, a blank 64x48 bitmap is sent instead. Caching is disabled so
 * each request gets a fresh image.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using System.Drawing;

using Hyper;
using Hyper.TallaVel;

/// <summary>
/// Summary description for Thumbnail.
/// </summary>
public class machines_Thumbnail : Page
{

   protected void Page_Load(object sender, System.EventArgs e)
   {
      Bitmap thumbnail;

		thumbnail = Data.GetThumbnail( Request.QueryString["ServerName"], Request.QueryString["ConfigID"] );
		if (thumbnail == null)
			thumbnail = new Bitmap( 64, 48 );

		Response.ContentType = "image/jpeg";
      Response.Cache.SetExpires(DateTime.Now.AddSeconds(-10));
      Response.Cache.SetCacheability(HttpCacheability.NoCache);

		thumbnail.Save( Response.OutputStream, System.Drawing.Imaging.ImageFormat.Jpeg );
	}
}
