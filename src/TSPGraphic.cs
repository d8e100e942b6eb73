using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;


namespace TravelingSalesManWindow
{
	public class TSPGraphic : System.Windows.Forms.Form
	{		
		private static System.Drawing.Graphics formGraphics;
		private System.Drawing.Pen myPenRed;
        private System.Drawing.Pen myPenYellow;
		private System.Drawing.Pen myPenGreen;
		private System.Drawing.Pen myPenBlue;				
		private System.Drawing.Pen myPenAnyColour;
		
		private System.Drawing.Size  WindowSize;

		private delegate void DrawCitiesCallback(City[] cities);
		private float offs = 30f;

		private float multplySizef;
        private City[] savedLastCities = null;
		private City[] CitiesSaved;
		private City[] CitiesFirst;
		public static volatile int minCitysizeX = 1000000;
		public static volatile int minCitysizeY = 1000000;
		public static volatile int sizeX, sizeY, maxCitysizeX, maxCitysizeY;

		private float minCitysizeXf, minCitysizeYf, CitysizeXdiff, CitysizeYdiff, Citysizediff;
		private bool mouseDown;
		private bool resizing;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public TSPGraphic()
		{			
			//
			// Required for Windows Form Designer support
			//			
			InitializeComponent();
			// Resets the shared counter that DrawCities decrements once per finished draw.
			TSP.drawingNow = 0;

		}
		
		
		/// <summary>
		/// Write-only; assigning a tour redraws it at once and records it for later redraws.
		/// </summary>
		public City[] DrawGraphicThread
		{			
			set 
			{
				DrawCities(value);
			}
		}


		public void Initiate()
		{
			InitDrawing();			
		}
		
		/// <summary>
		/// Rebuilds the pens and the scale from the shared static sizes, so a change to sizeX,
		/// sizeY or the city bounds takes effect on the next draw.
		/// </summary>
		private void InitDrawing()
		{
			
			myPenRed = new System.Drawing.Pen(System.Drawing.Color.Red);
			myPenRed.Width = 2;
			myPenRed.Color =  System.Drawing.Color.Red;
            myPenYellow = new System.Drawing.Pen(System.Drawing.Color.Yellow);
            myPenYellow.Width = 1;
			myPenGreen = new System.Drawing.Pen(System.Drawing.Color.Green);
			myPenGreen.Width = 6;
			myPenBlue = new System.Drawing.Pen(System.Drawing.Color.Blue);
			myPenBlue.Width = 6;				
			
			WindowSize = this.Size = new System.Drawing.Size(sizeX, sizeY);

			// The window size minus the margin, then 80% of it. The smaller side is used so the
			// tour keeps its shape.
			float xSize = (sizeX - (int)offs);
			float ySize = (sizeY - (int)offs);

			ySize = ySize * 0.8f;
			xSize = xSize * 0.8f;
			
			float sizeW;
            if (xSize < ySize)
                sizeW = xSize;
            else
                sizeW = ySize;


            System.Console.WriteLine("sizeX={0}  sizeY={1}  sizeW={2}", xSize, ySize, sizeW);
			minCitysizeXf = minCitysizeX;
			minCitysizeYf = minCitysizeY;

			CitysizeXdiff = maxCitysizeX - minCitysizeXf;
			CitysizeYdiff = maxCitysizeY - minCitysizeYf;

			System.Console.WriteLine("maxCitysizeX= {0}  maxCitysizeY={1}", maxCitysizeX, maxCitysizeY);
			System.Console.WriteLine("minCitysizeX= {0}  minCitysizeY={1}", minCitysizeX, minCitysizeY);

			// The larger coordinate span sets the scale, so both axes use one factor. For example,
			// a 692x660 window gives sizeW = (660-30)*0.8 = 504. A 1000-unit span then gives a
			// factor of 0.504.
			if(CitysizeXdiff > CitysizeYdiff)
				Citysizediff = CitysizeXdiff;
			else
				Citysizediff = CitysizeYdiff;
						
			multplySizef = sizeW / Citysizediff;
			System.Console.WriteLine("multplySizef= "+ multplySizef);

		}
		

		/// <summary>
		/// Does nothing until a first tour has been drawn.
		/// </summary>
		private void ReDrawCities()
		{												
			if (savedLastCities == null)
				return;
			DrawCities(savedLastCities);
		}

		/// <summary>
		/// Draws every city as a red circle with its number and its 1-based position in the tour,
		/// and joins the cities in order. Each call draws the whole picture again on a cleared
		/// background.
		/// </summary>
		private void DrawCities(City[] cities) {
              string sList;
              float cityDiameter = 10;
              formGraphics = CreateGraphics();
              System.Drawing.Font drawFont = new System.Drawing.Font("Courier New", 10, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
              System.Drawing.SolidBrush drawBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
              System.Drawing.SolidBrush drawBrushGreen = new System.Drawing.SolidBrush(System.Drawing.Color.Green);
              System.Drawing.SolidBrush drawBrushRed = new System.Drawing.SolidBrush(System.Drawing.Color.Red);

              // Must run before the pens are used, because the end of this method disposes the pens
              // from the previous call.
              InitDrawing();
              formGraphics.Clear(System.Drawing.Color.Black);

              formGraphics.DrawString("Red   = Given city number", drawFont, drawBrushRed, 10, 10);
              formGraphics.DrawString("White = Calculaded way   www.melbetro.com", drawFont, drawBrush, 200, 10);



              int i = 0;
              int maxlength = cities.Length - 1;
              // Kept so the tour drawn now becomes savedLastCities once drawing is done.
              CitiesFirst = cities;
              CitiesSaved = cities;
              {
                  int loops;
                  // In step mode the previous tour is drawn first in blue, and the current one is
                  // drawn over it in yellow, so the change is visible.
                  if (TSP.stepMode) 
                      loops = 2;
                  else 
                      loops = 1;

                  for (int c = 0; c < loops; c++) {
                      if (TSP.stepMode) {
                          if (c == 0)
                          {
                              myPenAnyColour = myPenBlue;
                              if (savedLastCities != null)
                                  cities = savedLastCities;
                          }
                          else {
                              cities = CitiesSaved;
                              myPenAnyColour = myPenYellow;
                          }
                      }
                      else {
                          myPenAnyColour = myPenYellow;
                      }
                      for (i = 0; i <= maxlength; i++) {
                          while (mouseDown);
                          int j = i + 1;
                          // The last city joins back to the first, which closes the round trip.
                          if (i == maxlength)
                              j = 0;

                          formGraphics.DrawEllipse(myPenRed, (cities[i].x - minCitysizeXf) * multplySizef + offs - cityDiameter / 2, (cities[i].y - minCitysizeYf) * multplySizef + offs - cityDiameter / 2, cityDiameter, cityDiameter);
                          formGraphics.DrawLine(myPenAnyColour, (cities[i].x - minCitysizeXf) * multplySizef + offs, (cities[i].y - minCitysizeYf) * multplySizef + offs, (cities[j].x - minCitysizeXf) * multplySizef + offs, (cities[j].y - minCitysizeYf) * multplySizef + offs);

                          sList = cities[i].no.ToString();
                          formGraphics.DrawString(sList, drawFont, drawBrushRed, (cities[i].x - minCitysizeXf) * multplySizef + offs + cityDiameter, (cities[i].y - minCitysizeYf) * multplySizef + offs);


                          sList = (i + 1).ToString();
                          // City numbers above 9 take more width, so the position label is moved
                          // further right.
                          int multi = 2;
                          if (cities[i].no > 9)
                              multi = 3;


                          formGraphics.DrawString(sList, drawFont, drawBrush, (cities[i].x - minCitysizeXf) * multplySizef + offs + cityDiameter * multi, (cities[i].y - minCitysizeYf) * multplySizef + offs);

                      }



                  }
              }
              // Stored only after both passes, so in step mode the blue pass shows the tour from
              // the call before.
              savedLastCities = CitiesFirst;              
              formGraphics.Flush();
			  Thread.Sleep(10);

              myPenRed.Dispose();
              myPenYellow.Dispose();
              myPenGreen.Dispose();
              myPenBlue.Dispose();
              drawFont.Dispose();
              drawBrush.Dispose();
              drawBrushGreen.Dispose();
              drawBrushRed.Dispose();

              formGraphics.Dispose();
              // Signals that this draw has finished.
              TSP.drawingNow--;
		}


      private void TSPGraphic_Load(object sender, System.EventArgs e)
      {
        sizeX = this.Size.Width;
        sizeY = this.Size.Height;
      }


      /// <summary>
      /// Keeps each side at least 300 px, because InitDrawing sets the form to sizeX and sizeY.
      /// Then resumes the search, which ResizeBegin paused, and redraws at the new scale.
      /// </summary>
      private void TSPGraphic_ResizeEnd(object sender, System.EventArgs e)
      {		  
		sizeX = this.Size.Width;
		sizeY = this.Size.Height;
		resizing = false;

		bool handleOverFlow = false;
		if(sizeX < 300)
        {
		  sizeX = 300;
		  handleOverFlow = true;
        }
		if(sizeY < 300)
        {
		  sizeY = 300;
		  handleOverFlow = true;
        }
        TravelingSalesManWindow.TSP.PauseFunc(false);
		if(handleOverFlow)
			ReDrawCities();
		ReDrawCities();
      }

      private void FormClosing1(object sender, System.Windows.Forms.FormClosingEventArgs e)
      {		  
		  TravelingSalesManWindow.TSP.abortThreadAndWindow(TSP.whoCanAbort.graphic);			
      }

		private void MouseDownEvent(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mouseDown = true;
		}

		private void MouseUpEvent(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mouseDown = false;
		}

		/// <summary>
		/// Pauses on Move and resumes on LocationChanged. Between ResizeBegin and ResizeEnd, which
		/// bracket a drag, only ResizeEnd resumes, so the search does not run during a move.
		/// </summary>
		private void GraphicMoved(object sender, System.EventArgs e)
		{
			TravelingSalesManWindow.TSP.PauseFunc(true);
		}

		private void LocationChanged1(object sender, System.EventArgs e)
		{
			if (!resizing)
				TravelingSalesManWindow.TSP.PauseFunc(false);
		}

		private void TSPGraphic_ResizeBegin(object sender, System.EventArgs e)
		{
			resizing = true;
			TravelingSalesManWindow.TSP.PauseFunc(true);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{					
				if (components != null) 
				{
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// TSPGraphic
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.WindowFrame;
			this.ClientSize = new System.Drawing.Size(692, 660);
			this.Location = new System.Drawing.Point(544, 0);
			this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
			this.Name = "TSPGraphic";
			this.Text = "TSPGraphic";
			this.Load += new System.EventHandler(this.TSPGraphic_Load);
			this.ResizeBegin += new System.EventHandler(this.TSPGraphic_ResizeBegin);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MouseUpEvent);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MouseDownEvent);
			this.Move += new System.EventHandler(this.GraphicMoved);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormClosing1);
			this.LocationChanged += new System.EventHandler(this.LocationChanged1);
			this.ResizeEnd += new System.EventHandler(this.TSPGraphic_ResizeEnd);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
