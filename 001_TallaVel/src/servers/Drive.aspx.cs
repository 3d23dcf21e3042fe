/*
 * Serves a PNG chart of one server drive's history, chosen by the ServerName and Drive query
 * values; the counter name is "HDD_" plus the drive, so Drive=C asks for HDD_C.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Reflection;

using Hyper.TallaVel;

namespace TallaVel.servers
{

/// <summary>
/// Summary description for Drive.
/// </summary>
public class Drive : System.Web.UI.Page
{
   protected void Page_Load( object sender, System.EventArgs e )
   {
		Bitmap image;
		bool Ready = false;
      HDDHistoryCounter Counter = Data.GetServerCounter( Request.QueryString["ServerName"], "HDD_" + Request.QueryString["Drive"], ref Ready ) as HDDHistoryCounter;

		// A missing counter, or one that is not an HDDHistoryCounter, yields a blank chart-sized
		// image that reads N/A.
		if (Counter == null)
      {
         image = new Bitmap(Data.StackChartWidth,Data.StackChartHeight);
            
         Graphics g = Graphics.FromImage (image);
         g.TextRenderingHint = TextRenderingHint.AntiAlias;
         g.SmoothingMode = SmoothingMode.AntiAlias;
         lock (Graph.TextLock)
            g.DrawString( "N/A", new System.Drawing.Font("Arial",10),new System.Drawing.SolidBrush(System.Drawing.Color.Black),new System.Drawing.Point(0,0));
		}
      else
      {
         image = Counter.GetBitmap();
         // Rotating 180 degrees and then flipping horizontally amounts to a vertical flip of the
         // counter's bitmap.
         image.RotateFlip(RotateFlipType.Rotate180FlipX);
      }

		Response.ContentType = "image/png";
      // An expiry in the past plus no-cache makes the browser fetch a fresh chart each time.
      Response.Cache.SetExpires(DateTime.Now.AddSeconds(-10));
      Response.Cache.SetCacheability(HttpCacheability.NoCache);
      using (MemoryStream stream = new MemoryStream())
      {
       image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
       stream.WriteTo(Response.OutputStream);
      }
      }
   }
}
