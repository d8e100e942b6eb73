/*
 * Collects the settings of a run, starts, restores or restarts the search through TSP's static
 * members, and shows messages and a running mutation count. A start counts as successful only when
 * TSP.tsp and its Best are set after StartComputing returns. Then Start and Restore give way to
 * Restart until SetStartButtonVisib is assigned. The search thread reports each mutation through
 * IncNumMutate, while Step mode, Step, Exit and closing only set TSP flags or call
 * TSP.abortThreadAndWindow.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace TravelingSalesManWindow
{
    /// <summary>
    /// The main window: the values of a run, Start, Restore, Restart, step mode and Exit, the
    /// lines StartComputing lists and the mutation count.
    /// </summary>
    public class Form1 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label labelFile;
        internal System.Windows.Forms.TextBox textBoxFile;
        private System.Windows.Forms.Label labelSize;
        internal System.Windows.Forms.TextBox textBoxSize;
        private System.Windows.Forms.Label labelIndividuals;
        internal System.Windows.Forms.TextBox textBoxIndividuals;
        private System.Windows.Forms.Label labelPromille;
        internal System.Windows.Forms.TextBox textBoxPromille;
        internal System.Windows.Forms.Button buttonStart;
        internal System.Windows.Forms.Button buttonRestore;
        internal System.Windows.Forms.Button buttonRestart;
        internal System.Windows.Forms.CheckBox checkBoxStepMode;
        internal System.Windows.Forms.Button buttonStep;
        private System.Windows.Forms.Label labelMutations;
        internal System.Windows.Forms.TextBox textBoxMutations;
        internal System.Windows.Forms.Button buttonExit;
        internal System.Windows.Forms.ListBox ConsoleListBox;

        /// <summary>
        /// Running total shown in textBoxMutations; it is read and changed only inside
        /// IncNumMutate, on the UI thread.
        /// </summary>
        private int numMutate = 0;

        public Form1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            TSP.form1 = this;
        }

        /// <summary>
        /// Set when a run's windows close: any value brings Start and Restore back and hides
        /// Restart.
        /// </summary>
        public int SetStartButtonVisib
        {
            set
            {
                buttonStart.Visible = true;
                buttonRestore.Visible = true;
                buttonRestart.Visible = false;
            }
        }

        /// <summary>
        /// Appends a line and sets TopIndex to the last item so the newest line stays in view; it
        /// does no Invoke of its own, so it has to run on the UI thread.
        /// </summary>
        public void ListBox(string text)
        {
            ConsoleListBox.Items.Add(text);
            ConsoleListBox.TopIndex = ConsoleListBox.Items.Count - 1;
        }

        /// <summary>
        /// Called by the search thread for each mutation; Invoke runs it on the UI thread.
        /// </summary>
        public void IncNumMutate()
        {
            // On the search thread InvokeRequired is true; Invoke re-enters this method on the UI
            // thread and blocks the caller until it finishes, so each call adds exactly one.
            if (textBoxMutations.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(IncNumMutate));
                return;
            }
            numMutate++;
            textBoxMutations.Text = numMutate.ToString();
        }

        private void buttonStart_Click(object sender, EventArgs e)
        {
            // Values go in this order: file name, minimum segment size, number of individuals, per
            // mille.
            startRun(new string[] { textBoxFile.Text, textBoxSize.Text, textBoxIndividuals.Text, textBoxPromille.Text });
        }

        private void buttonRestore_Click(object sender, EventArgs e)
        {
            startRun(new string[] { textBoxPromille.Text });
        }

        /// <summary>
        /// StartComputing prints its errors and then leaves TSP.tsp null, or without a
        /// best tour when population.txt can't be read in full: then no window opens.
        /// </summary>
        private void startRun(string[] args)
        {
            // Cleared first so a TSP left from an earlier run cannot pass the check below when
            // StartComputing fails before assigning a new one.
            TSP.tsp = null;
            try
            {
                TSP.StartComputing(args, this);
            }
            catch (FormatException ex)
            {
                // Only a FormatException is caught here; the null check below then lists the
                // failed start.
                Console.Out.WriteLine(ex.ToString());
            }
            if (TSP.tsp == null || TSP.tsp.Best == null)
            {
                ListBox("No run started: see the console");
                return;
            }
            buttonStart.Visible = false;
            buttonRestore.Visible = false;
            buttonRestart.Visible = true;
            TSP.RunFirst();
        }

        private void buttonRestart_Click(object sender, EventArgs e)
        {
            try
            {
                // All three fields are parsed before the running thread is stopped, so a value
                // that is not a whole number only lists its message and leaves the current run
                // going; a per mille of 50 gives 50 / 1000.0 = 0.05.
                int limit = int.Parse(textBoxSize.Text);
                int numOfInd = int.Parse(textBoxIndividuals.Text);
                double mutationProb = int.Parse(textBoxPromille.Text) / 1000.0;
                TSP.StopThread();
                // When TSPRestart returns false, the stopped run is not replaced and no thread is
                // started.
                if (!TSP.TSPRestart())
                    return;
                // Reuses the cities already in TSP.cities, so the file name box is not read again.
                TSP.tsp = new TSP(TSP.cities, limit, numOfInd, mutationProb);
                TSP.StartThread();
            }
            catch (FormatException ex)
            {
                ListBox(ex.Message);
            }
        }

        private void checkBoxStepMode_CheckedChanged(object sender, EventArgs e)
        {
            TSP.stepMode = checkBoxStepMode.Checked;
        }

        private void buttonStep_Click(object sender, EventArgs e)
        {
            TSP.step = true;
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            // Exit and the FormClosing handler pass different whoCanAbort values to the same abort
            // call.
            TSP.abortThreadAndWindow(TSP.whoCanAbort.form1Exit);
        }

        private void formClosingpressed(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            TSP.abortThreadAndWindow(TSP.whoCanAbort.form1);
        }

        //resources
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelFile = new System.Windows.Forms.Label();
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.labelSize = new System.Windows.Forms.Label();
            this.textBoxSize = new System.Windows.Forms.TextBox();
            this.labelIndividuals = new System.Windows.Forms.Label();
            this.textBoxIndividuals = new System.Windows.Forms.TextBox();
            this.labelPromille = new System.Windows.Forms.Label();
            this.textBoxPromille = new System.Windows.Forms.TextBox();
            this.buttonStart = new System.Windows.Forms.Button();
            this.buttonRestore = new System.Windows.Forms.Button();
            this.buttonRestart = new System.Windows.Forms.Button();
            this.checkBoxStepMode = new System.Windows.Forms.CheckBox();
            this.buttonStep = new System.Windows.Forms.Button();
            this.labelMutations = new System.Windows.Forms.Label();
            this.textBoxMutations = new System.Windows.Forms.TextBox();
            this.buttonExit = new System.Windows.Forms.Button();
            this.ConsoleListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // labelFile
            // 
            this.labelFile.AutoSize = true;
            this.labelFile.Location = new System.Drawing.Point(12, 9);
            this.labelFile.Name = "labelFile";
            this.labelFile.Size = new System.Drawing.Size(57, 17);
            this.labelFile.TabIndex = 0;
            this.labelFile.Text = "City file";
            // 
            // textBoxFile
            // 
            this.textBoxFile.Location = new System.Drawing.Point(12, 28);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.Size = new System.Drawing.Size(240, 22);
            this.textBoxFile.TabIndex = 1;
            this.textBoxFile.Text = "cities.txt";
            // 
            // labelSize
            // 
            this.labelSize.AutoSize = true;
            this.labelSize.Location = new System.Drawing.Point(12, 58);
            this.labelSize.Name = "labelSize";
            this.labelSize.Size = new System.Drawing.Size(160, 17);
            this.labelSize.TabIndex = 2;
            this.labelSize.Text = "Min compositepart size";
            // 
            // textBoxSize
            // 
            this.textBoxSize.Location = new System.Drawing.Point(12, 77);
            this.textBoxSize.Name = "textBoxSize";
            this.textBoxSize.Size = new System.Drawing.Size(80, 22);
            this.textBoxSize.TabIndex = 3;
            this.textBoxSize.Text = "5";
            // 
            // labelIndividuals
            // 
            this.labelIndividuals.AutoSize = true;
            this.labelIndividuals.Location = new System.Drawing.Point(190, 58);
            this.labelIndividuals.Name = "labelIndividuals";
            this.labelIndividuals.Size = new System.Drawing.Size(140, 17);
            this.labelIndividuals.TabIndex = 4;
            this.labelIndividuals.Text = "Number of individuals";
            // 
            // textBoxIndividuals
            // 
            this.textBoxIndividuals.Location = new System.Drawing.Point(190, 77);
            this.textBoxIndividuals.Name = "textBoxIndividuals";
            this.textBoxIndividuals.Size = new System.Drawing.Size(80, 22);
            this.textBoxIndividuals.TabIndex = 5;
            this.textBoxIndividuals.Text = "50";
            // 
            // labelPromille
            // 
            this.labelPromille.AutoSize = true;
            this.labelPromille.Location = new System.Drawing.Point(360, 58);
            this.labelPromille.Name = "labelPromille";
            this.labelPromille.Size = new System.Drawing.Size(150, 17);
            this.labelPromille.TabIndex = 6;
            this.labelPromille.Text = "Mutation per mille";
            // 
            // textBoxPromille
            // 
            this.textBoxPromille.Location = new System.Drawing.Point(360, 77);
            this.textBoxPromille.Name = "textBoxPromille";
            this.textBoxPromille.Size = new System.Drawing.Size(80, 22);
            this.textBoxPromille.TabIndex = 7;
            this.textBoxPromille.Text = "50";
            // 
            // buttonStart
            // 
            this.buttonStart.Location = new System.Drawing.Point(270, 26);
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.Size = new System.Drawing.Size(90, 26);
            this.buttonStart.TabIndex = 8;
            this.buttonStart.Text = "Start";
            this.buttonStart.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // buttonRestore
            // 
            this.buttonRestore.Location = new System.Drawing.Point(370, 26);
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.Size = new System.Drawing.Size(90, 26);
            this.buttonRestore.TabIndex = 9;
            this.buttonRestore.Text = "Restore";
            this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
            // 
            // buttonRestart
            // 
            this.buttonRestart.Location = new System.Drawing.Point(270, 26);
            this.buttonRestart.Name = "buttonRestart";
            this.buttonRestart.Size = new System.Drawing.Size(90, 26);
            this.buttonRestart.TabIndex = 10;
            this.buttonRestart.Text = "Restart";
            this.buttonRestart.Visible = false;
            this.buttonRestart.Click += new System.EventHandler(this.buttonRestart_Click);
            // 
            // checkBoxStepMode
            // 
            this.checkBoxStepMode.AutoSize = true;
            this.checkBoxStepMode.Location = new System.Drawing.Point(12, 112);
            this.checkBoxStepMode.Name = "checkBoxStepMode";
            this.checkBoxStepMode.Size = new System.Drawing.Size(95, 21);
            this.checkBoxStepMode.TabIndex = 11;
            this.checkBoxStepMode.Text = "Step mode";
            this.checkBoxStepMode.CheckedChanged += new System.EventHandler(this.checkBoxStepMode_CheckedChanged);
            // 
            // buttonStep
            // 
            this.buttonStep.Location = new System.Drawing.Point(120, 109);
            this.buttonStep.Name = "buttonStep";
            this.buttonStep.Size = new System.Drawing.Size(70, 26);
            this.buttonStep.TabIndex = 12;
            this.buttonStep.Text = "Step";
            this.buttonStep.Click += new System.EventHandler(this.buttonStep_Click);
            // 
            // labelMutations
            // 
            this.labelMutations.AutoSize = true;
            this.labelMutations.Location = new System.Drawing.Point(210, 114);
            this.labelMutations.Name = "labelMutations";
            this.labelMutations.Size = new System.Drawing.Size(70, 17);
            this.labelMutations.TabIndex = 13;
            this.labelMutations.Text = "Mutations";
            // 
            // textBoxMutations
            // 
            this.textBoxMutations.Location = new System.Drawing.Point(290, 111);
            this.textBoxMutations.Name = "textBoxMutations";
            this.textBoxMutations.ReadOnly = true;
            this.textBoxMutations.Size = new System.Drawing.Size(100, 22);
            this.textBoxMutations.TabIndex = 14;
            // 
            // buttonExit
            // 
            this.buttonExit.Location = new System.Drawing.Point(430, 109);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(80, 26);
            this.buttonExit.TabIndex = 15;
            this.buttonExit.Text = "Exit";
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // ConsoleListBox
            // 
            this.ConsoleListBox.FormattingEnabled = true;
            this.ConsoleListBox.HorizontalScrollbar = true;
            this.ConsoleListBox.ItemHeight = 16;
            this.ConsoleListBox.Location = new System.Drawing.Point(12, 146);
            this.ConsoleListBox.Name = "ConsoleListBox";
            this.ConsoleListBox.Size = new System.Drawing.Size(498, 212);
            this.ConsoleListBox.TabIndex = 16;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(524, 372);
            this.Controls.Add(this.ConsoleListBox);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.textBoxMutations);
            this.Controls.Add(this.labelMutations);
            this.Controls.Add(this.buttonStep);
            this.Controls.Add(this.checkBoxStepMode);
            this.Controls.Add(this.buttonRestart);
            this.Controls.Add(this.buttonRestore);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.textBoxPromille);
            this.Controls.Add(this.labelPromille);
            this.Controls.Add(this.textBoxIndividuals);
            this.Controls.Add(this.labelIndividuals);
            this.Controls.Add(this.textBoxSize);
            this.Controls.Add(this.labelSize);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.labelFile);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Traveling Salesman";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.formClosingpressed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }

}
