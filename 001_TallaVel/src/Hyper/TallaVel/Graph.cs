using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Reflection;

namespace Hyper.TallaVel
{
	public enum GraphSize
	{
		Big,
		Small,
	}

	/// <summary class="type">
	/// X, X/Y
	/// </summary>
	public enum GraphMode
	{
		/// <summary class="enum_value">
		/// Both X and Y values
		/// </summary>	
		XY,

		/// <summary class="enum_value">
		/// X values only
		/// </summary>
		X,
	}


	/// <summary class="type">
	/// A graph.
	/// </summary>
	public class Graph
	{
		/// <summary>
		/// History holds one value per second, oldest first, with the newest in the last slot; -1
		/// marks a slot with no value.
		/// </summary>
		public Int32[]                  History;
		public DateTime                 LastValueDate;
		public Int32                    Scale;
		public GraphMode                Mode;

		// libgdiplus draws text on one thread at a time only
		internal static readonly Object TextLock = new Object();

		public Graph()
		{
			// With 60 slots at one value per second, the graph covers one minute.
			History = new int[60];
			Reset();
			Scale = 100;
			Mode = GraphMode.XY;
		}

		/// <summary>
		/// The copy gets its own History array. CopyTo throws if the original array is longer than
		/// 60.
		/// </summary>
		public Graph(Graph Original)
		{
			History = new int[60];
			Original.History.CopyTo(History, 0);
			LastValueDate = Original.LastValueDate;
			Scale = Original.Scale;
			Mode = Original.Mode;
		}

		/// <summary class="method">
		/// Clears the graph data.
		/// </summary>
		public void Reset()
		{
			for (int i = 0; i < History.Length; i++)
			{
				History[i] = -1;
			}

			LastValueDate = DateTime.Now;
		}

		/// <summary class="method">
		/// Adds a value to the graph.
		/// </summary>
		/// <param name="value">New value</param> 
		public void Add(int value)
		{
			// The shift runs first so that the seconds elapsed move older values left before the
			// new value takes the last slot.
			Shift();

			History[History.Length - 1] = value;
			LastValueDate = DateTime.Now;
		}

		/// <summary class="method">
		/// Shifts the graph to accomodate time passed since the last added value.
		/// </summary>
		protected void Shift()
		{
			TimeSpan diff = DateTime.Now - LastValueDate;

			// Elapsed time is truncated, so 2.9 s shifts by 2. Under one second there is no shift,
			// and the new value overwrites the last slot.
			int vals = (int) diff.TotalSeconds;

			// A gap of a full history length or more clears every slot.
			if (vals >= History.Length)
			{
				Reset();

				return;
			}

			if (vals > 0)
				for (int i = 0; i < History.Length; i++)
				{
					// The loop must run upward, because slot i reads i+vals before that slot is
					// overwritten. With vals 2 and 60 slots, slots 0..57 take 2..59, and slots 58
					// and 59 repeat the old last value.
					if (i < History.Length - vals)
					{
						History[i] = History[i+vals];
					}
					else
					{
						History[i] = History[History.Length - 1];
					}
				}
		}

		/// <summary>
		/// X mode draws a row of tubes; any other mode draws the history as a line.
		/// </summary>
		internal Bitmap GetBitmap(int Width, int Height)
		{
			if (Mode == GraphMode.X)
			{
				return GetBitmapX(Width, Height);
			}
			else
			{
				return GetBitmapXY(Width, Height);
			}
		}

		internal Bitmap GetBitmapX(int Width, int Height)
		{
			Bitmap outputBitmap = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
				
			Graphics  outputGraphics = Graphics.FromImage(outputBitmap);


			//
			// Load the background
			//

			Assembly thisExe  = System.Reflection.Assembly.GetExecutingAssembly();
			// Background images are looked up by width, so every width passed in needs a graphBg
			// image embedded for it.
			Image background = Bitmap.FromStream(
					thisExe.GetManifestResourceStream("TallaVel.Resources.graphBg" + Width + ".png")
				);


			//----------------------------------------------------------------------------
			// We draw a new tube for each "1/Percent" percent CPU load
			//----------------------------------------------------------------------------

			if (History.Length > 0)
			{
				// A value of 0..100 maps to 0..10 filled tubes, for example 47 gives 4.
				int number = LastValue() / 10;

				// This shows the latest sample.  It would take too long
				// to draw all of them!

				for (int i = 0; i < 10; i++)
				{
					Bitmap tube;

					//----------------------------------------------------------------------
					// There is enough data to draw a particular tube:
					//----------------------------------------------------------------------

					if (number >= i)
					{
						// There are two height variants available for each tube
						// because the servers seem to effect this alot by starting
						// and stopping counters.  For now we will just show it
						// patterned differently.

						tube = Bitmap.FromStream(
								thisExe.GetManifestResourceStream(
									"TallaVel.Resources.hb" + ((number - 1)/2*2) + ".png"
								)
							) as Bitmap;
					}
					
					//----------------------------------------------------------------------
					// We have to draw that it is an empty tube:
					//----------------------------------------------------------------------

					else
					{
						tube = Bitmap.FromStream(
								thisExe.GetManifestResourceStream(
									"TallaVel.Resources.hb.png"
								)
							) as Bitmap; // this tube is empty
					}


					// Tubes are laid left to right from x 4 with a 1 pixel gap and are centred
					// vertically.
					outputGraphics.DrawImage(
						tube,
						new Point( 4+(tube.Width+1)*i, (Height-tube.Height)/2 )
						);
				}
				
			}
			else
			{
				outputBitmap = DrawNA(Width, Height);
			}

			return outputBitmap;
		}


		internal Bitmap GetBitmapXY(int Width, int Height)
		{
			Bitmap outputBitmap = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);

			Graphics outputGraphics = Graphics.FromImage(outputBitmap);


			//
			// Draw the background
			//

			Assembly thisExe  = System.Reflection.Assembly.GetExecutingAssembly();
			Image background = Bitmap.FromStream(
					thisExe.GetManifestResourceStream("TallaVel.Resources.graphBg" + Width + ".png")
				);

			outputGraphics.DrawImage( background, 0, 0 );


			Pen forePen = new Pen(Color.FromArgb(0, 254, 0));
			forePen.Width = 1;

			//
			// Draw the history
			//

			ArrayList points = new ArrayList();

			for (int i = 0; i < History.Length; i++ )
			{
				// Make sure the value is set

				if (History[i] >= 0)
				{
					// Slots are spread over Width - 2 pixels. For Width 100, slot 30 lands at x
					// 49.
					int x = Convert.ToInt32((double) (Width - 2) / History.Length * i);
					// Scale is the value drawn at full height. For Height 40 and Scale 100, a
					// value of 40 gives y 39 - 15 = 24.
					int y = Height - 1 - Convert.ToInt32((double) (Height - 3) / Scale * Math.Max(History[i], 1));       // If the value is zero, add one so that something is still drawn

                    // Clip the values into the drawing area

					y = Math.Max(y, 2);
					y = Math.Min(y, Height - 2);

                    // Stretch the last position

					if (i == History.Length - 1)		// Otherwise the gap at the right edge looks like missing data.
					{
						x = Width;
					}

					points.Add( new Point( x, y ) );
				}
			}

			// Convert the ArrayList into a fixed-size array

			Point[] pointsArray = new Point[ points.Count ];

			for (int i = 0; i < points.Count; i++)
				pointsArray[i] = (Point) points[i];



			//
			// Draw the lines
			//

			forePen.Width = 1;
			
			if (pointsArray.Length > 0)
			{
				//
				// Draw the shadow
				//

				forePen = new Pen(Color.FromArgb(35,38,53));

				// The clip keeps the offset shadow and the line inside the 1 pixel border.
				outputGraphics.IntersectClip( new Rectangle( 1, 1, Width - 2, Height - 2 ) );

				// The shadow is drawn first at (1,2) so the green line at (1,-1) is painted over
				// it.
				Matrix Translate = new Matrix();
				Translate.Translate( 1, 2 );
				outputGraphics.Transform = Translate;
				outputGraphics.DrawLines( forePen, pointsArray );
				

				//
				// Draw the line
				//
				
				forePen = new Pen(Color.FromArgb(0, 254, 0));

				Translate = new Matrix();
				Translate.Translate( 1, -1 );
				outputGraphics.Transform = Translate;
				outputGraphics.DrawLines( forePen, pointsArray );
			}
			else
			{
				outputBitmap = DrawNA(Width, Height);
			}

			return outputBitmap;
		}


		public static Bitmap DrawNA(int Width, int Height)
		{
			Bitmap outputBitmap = new Bitmap(Width, Height);
			Graphics outputGraphics = Graphics.FromImage(outputBitmap);

			//
			// Draw the background
			//

			Assembly thisExe  = System.Reflection.Assembly.GetExecutingAssembly();
			Image background = Bitmap.FromStream(
					thisExe.GetManifestResourceStream("TallaVel.Resources.graphBg" + Width + ".png")
				);

			outputGraphics.DrawImage( background, 0, 0 );

			//
			// Calculate the center of the drawing area.
			//

			lock (TextLock)
			{
			Font ArialFont = new Font( "Arial", 10 );
				
			SizeF StringSize = outputGraphics.MeasureString( "Not Available", ArialFont );

			outputGraphics.DrawString(
				"Not Available",
				ArialFont,
				new SolidBrush( Color.FromArgb( 101, 222, 31) ),
				new Point(
					( Width - Convert.ToInt32( StringSize.Width ) ) / 2,
					(Height - Convert.ToInt32( StringSize.Height )) / 2
				)
			);
			}

			return outputBitmap;
		}

		/// <summary class="method">
		/// Returns the most-recently added value.
		/// </summary>
		internal int LastValue()
		{
			// This returns -1 when the newest slot is unset, and 0 only for an empty history.
			// Callers treat a negative result as no data.
			if (History.Length > 0)
			{
				return History[History.Length - 1];
			}
			else
			{
				return 0;
			}
		}
	}
}
