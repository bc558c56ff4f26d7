/*
 * A Windows Forms dialog that collects the settings for a soil-metal discrimination run against a
 * line database. Run first restores the previous settings from stored parameters, then shows the
 * dialog. Choosing or typing a database rebuilds the full path in sDatabase and refills the
 * channel lists from it. OK validates the input, calls Execute, and only then saves the settings
 * back. Each database read opens the handle in hSDB (and hESDB when the database is already loaded
 * in the editor) through the GetSiteDB pattern and must be paired with ReleaseSiteDB.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel; 
using System.IO;
using System.Globalization;

using Ixritra.GX.DotNetView;
using Ixritra.GX.DotNetGXRenderer;

using GeoEngine.Core.GXNet;
using Ixritra.Desktop.GXNet;
using Ixritra.DotNetTools.GXNETWindowsForm;   

namespace Ixritra.GX.CS.dalnoria
{
	public partial class aetcsoilmetaldiscrim : Ixritra.DotNetTools.GXNETWindowsForm.GXNETWindowsForm
	{
        /// <summary>
        /// Wraps the native core pointer passed to the int constructor; Dispose releases it under a
        /// lock.
        /// </summary>
        protected CGXNETCore m_hGxNet;
        /// <summary>
        /// Shared database handle that GetSiteDB, ValidateAllInput and ListBox_SelectionChanged
        /// reassign on each opening; ReleaseSiteDB disposes it.
        /// </summary>
        protected CDB hSDB;
        /// <summary>
        /// Set only when the database is already loaded in the editor; ReleaseSiteDB unlocks it in
        /// that case before hSDB is disposed.
        /// </summary>
        protected CEDB hESDB;
        /// <summary>
        /// Scratch channel list reused by both fill methods and disposed after each fill.
        /// </summary>
        protected CLST hLST;
        /// <summary>
        /// These four handles are disposed, when non-null, by the failure path of btnOK_Click.
        /// </summary>
        protected CVV hVV;
        protected CVA hVA;
        protected CVA hVABefore;
        protected CVV hVVBefore;

        /// <summary>
        /// Full path of the database, while tbDatabase shows only the file name;
        /// tbDatabase_TextChanged and the browse handler keep the two in step.
        /// </summary>
        protected string sDatabase;
        /// <summary>
        /// Set by ListBox_SelectionChanged to true when a selected channel has an array size
        /// greater than one.
        /// </summary>
        protected bool bVAChannelSelected;

		private System.Windows.Forms.TextBox tbDataChannels;
        private System.Windows.Forms.TextBox tbTimeWindowSize;
        private System.Windows.Forms.TextBox tbDatabase;
        private System.Windows.Forms.TextBox tbLargeWindowSize;
        private System.Windows.Forms.TextBox tbSmallWindowSize;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ListBox lbxDataChannels;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cmbTime;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnDatabaseBrowse;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.ComboBox cmbLinesToProcess;
        private System.Windows.Forms.ProgressBar pbProgressBar;
        private System.Windows.Forms.TextBox tbSmallTimeWindowSize;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.CheckBox cbProvideCustomSoilVector;
        private System.Windows.Forms.OpenFileDialog OpenFileDialog;

        /// <summary>
        /// Suffix and channel name for outputs, kept as fields so all output naming uses the same
        /// text.
        /// </summary>
        protected string sOutputChannelsExtension = "_discrim";
        protected string sChi2ChannelName = "Chi2";
        /// <summary>
        /// A relative name, so File.Exists resolves it against the process's current directory.
        /// </summary>
        protected string sSoilVectorTextFile = "soilvector.txt";

        public aetcsoilmetaldiscrim()
		{
			InitializeComponent();
        }
        /// <summary>
        /// The int is the native core handle; chaining to this() builds the controls before the
        /// wrapper is created.
        /// </summary>
        public aetcsoilmetaldiscrim( int i) : this() 
		{
			// NOTE: we wrap the instance to get a .NET managed reference
            m_hGxNet = new CGXNETCore((IntPtr)i);
        }


        /// <summary>
        /// The native wrapper is released whether the form is being disposed or finalized;
        /// components are released only when disposing is true.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            lock(this)
            {
                // The field is nulled afterwards so a second Dispose call does not dispose the
                // wrapper twice.
                if (m_hGxNet != null)
                    m_hGxNet.Dispose();

                m_hGxNet = null;
            }

            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }


            base.Dispose( disposing );
		}

		// Required method for Designer support - do not modify
		// the contents of this method with the code editor.
        private void InitializeComponent()
		{
			this.tbDataChannels = new System.Windows.Forms.TextBox();
            this.tbTimeWindowSize = new System.Windows.Forms.TextBox();
            this.tbDatabase = new System.Windows.Forms.TextBox();
            this.tbLargeWindowSize = new System.Windows.Forms.TextBox();
            this.tbSmallWindowSize = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.lbxDataChannels = new System.Windows.Forms.ListBox();
            this.label8 = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.cmbTime = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.btnDatabaseBrowse = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.cmbLinesToProcess = new System.Windows.Forms.ComboBox();
            this.pbProgressBar = new System.Windows.Forms.ProgressBar();
            this.tbSmallTimeWindowSize = new System.Windows.Forms.TextBox();
            this.label7 = new System.Windows.Forms.Label();
            this.cbProvideCustomSoilVector = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // tbDataChannels
            // 
            this.tbDataChannels.BackColor = System.Drawing.SystemColors.Window;
            this.tbDataChannels.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbDataChannels.Location = new System.Drawing.Point(192, 96);
            this.tbDataChannels.Name = "tbDataChannels";
            this.tbDataChannels.ReadOnly = true;
            this.tbDataChannels.Size = new System.Drawing.Size(159, 21);
            this.tbDataChannels.TabIndex = 7;
            // 
            // tbTimeWindowSize
            // 
            this.tbTimeWindowSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tbTimeWindowSize.Location = new System.Drawing.Point(192, 228);
            this.tbTimeWindowSize.Name = "tbTimeWindowSize";
            this.tbTimeWindowSize.Size = new System.Drawing.Size(159, 21);
            this.tbTimeWindowSize.TabIndex = 11;
            this.tbTimeWindowSize.TextChanged += new System.EventHandler(this.Fields_TextChanged);
            // 
            // tbDatabase
            // 
            this.tbDatabase.BackColor = System.Drawing.SystemColors.Window;
            this.tbDatabase.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tbDatabase.Location = new System.Drawing.Point(192, 24);
            this.tbDatabase.Name = "tbDatabase";
            this.tbDatabase.Size = new System.Drawing.Size(159, 21);
            this.tbDatabase.TabIndex = 3;
            this.tbDatabase.TextChanged += new System.EventHandler(this.tbDatabase_TextChanged);
            // 
            // tbLargeWindowSize
            // 
            this.tbLargeWindowSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tbLargeWindowSize.Location = new System.Drawing.Point(192, 204);
            this.tbLargeWindowSize.Name = "tbLargeWindowSize";
            this.tbLargeWindowSize.Size = new System.Drawing.Size(159, 21);
            this.tbLargeWindowSize.TabIndex = 10;
            this.tbLargeWindowSize.TextChanged += new System.EventHandler(this.Fields_TextChanged);
            // 
            // tbSmallWindowSize
            // 
            this.tbSmallWindowSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tbSmallWindowSize.Location = new System.Drawing.Point(192, 252);
            this.tbSmallWindowSize.Name = "tbSmallWindowSize";
            this.tbSmallWindowSize.Size = new System.Drawing.Size(159, 21);
            this.tbSmallWindowSize.TabIndex = 9;
            this.tbSmallWindowSize.TextChanged += new System.EventHandler(this.Fields_TextChanged);
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(81, 96);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(105, 20);
            this.label4.TabIndex = 98;
            this.label4.Text = "Input data channels";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lbxDataChannels
            // 
            this.lbxDataChannels.Location = new System.Drawing.Point(192, 117);
            this.lbxDataChannels.Name = "lbxDataChannels";
            this.lbxDataChannels.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.lbxDataChannels.Size = new System.Drawing.Size(159, 82);
            this.lbxDataChannels.TabIndex = 8;
            this.lbxDataChannels.SelectedIndexChanged += new System.EventHandler(this.ListBox_SelectionChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(9, 228);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(177, 22);
            this.label8.TabIndex = 96;
            this.label8.Text = "Measurement time window size";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnHelp.Location = new System.Drawing.Point(255, 340);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(60, 21);
            this.btnHelp.TabIndex = 2;
            this.btnHelp.Text = "&Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(165, 340);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(60, 21);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "&Cancel";
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Enabled = false;
            this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnOK.Location = new System.Drawing.Point(78, 340);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(60, 21);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(-9, 204);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(195, 22);
            this.label1.TabIndex = 92;
            this.label1.Text = "Measurement distance window size";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(21, 252);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(165, 22);
            this.label3.TabIndex = 91;
            this.label3.Text = "Change distance window size";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(99, 72);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(88, 22);
            this.label5.TabIndex = 90;
            this.label5.Text = "Time channel";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbTime
            // 
            this.cmbTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbTime.Location = new System.Drawing.Point(192, 72);
            this.cmbTime.MaxDropDownItems = 20;
            this.cmbTime.Name = "cmbTime";
            this.cmbTime.Size = new System.Drawing.Size(160, 21);
            this.cmbTime.TabIndex = 6;
            this.cmbTime.SelectedValueChanged += new System.EventHandler(this.Fields_TextChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(90, 24);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(96, 20);
            this.label2.TabIndex = 89;
            this.label2.Text = "Site database";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnDatabaseBrowse
            // 
            this.btnDatabaseBrowse.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.btnDatabaseBrowse.Location = new System.Drawing.Point(351, 24);
            this.btnDatabaseBrowse.Name = "btnDatabaseBrowse";
            this.btnDatabaseBrowse.Size = new System.Drawing.Size(24, 21);
            this.btnDatabaseBrowse.TabIndex = 4;
            this.btnDatabaseBrowse.Text = "...";
            this.btnDatabaseBrowse.Click += new System.EventHandler(this.btnDatabaseBrowse_Click);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(99, 48);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(88, 22);
            this.label6.TabIndex = 100;
            this.label6.Text = "Lines to process";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cmbLinesToProcess
            // 
            this.cmbLinesToProcess.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLinesToProcess.Location = new System.Drawing.Point(192, 48);
            this.cmbLinesToProcess.MaxDropDownItems = 20;
            this.cmbLinesToProcess.Name = "cmbLinesToProcess";
            this.cmbLinesToProcess.Size = new System.Drawing.Size(160, 21);
            this.cmbLinesToProcess.TabIndex = 5;
            this.cmbLinesToProcess.SelectedValueChanged += new System.EventHandler(this.Fields_TextChanged);
            // 
            // pbProgressBar
            // 
            this.pbProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.pbProgressBar.Location = new System.Drawing.Point(12, 376);
            this.pbProgressBar.Name = "pbProgressBar";
            this.pbProgressBar.Size = new System.Drawing.Size(369, 20);
            this.pbProgressBar.Step = 1;
            this.pbProgressBar.TabIndex = 101;
            // 
            // tbSmallTimeWindowSize
            // 
            this.tbSmallTimeWindowSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.tbSmallTimeWindowSize.Location = new System.Drawing.Point(192, 276);
            this.tbSmallTimeWindowSize.Name = "tbSmallTimeWindowSize";
            this.tbSmallTimeWindowSize.Size = new System.Drawing.Size(159, 21);
            this.tbSmallTimeWindowSize.TabIndex = 102;
            this.tbSmallTimeWindowSize.TextChanged += new System.EventHandler(this.Fields_TextChanged);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(45, 276);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(141, 22);
            this.label7.TabIndex = 103;
            this.label7.Text = "Change time window size";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbProvideCustomSoilVector
            // 
            this.cbProvideCustomSoilVector.AutoSize = true;
            this.cbProvideCustomSoilVector.Location = new System.Drawing.Point(192, 302);
            this.cbProvideCustomSoilVector.Name = "cbProvideCustomSoilVector";
            this.cbProvideCustomSoilVector.Size = new System.Drawing.Size(151, 17);
            this.cbProvideCustomSoilVector.TabIndex = 104;
            this.cbProvideCustomSoilVector.Text = "Provide custom soil vector";
            this.cbProvideCustomSoilVector.UseVisualStyleBackColor = true;
            // 
            // aetcsoilmetaldiscrim
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(393, 407);
            this.Controls.Add(this.cbProvideCustomSoilVector);
            this.Controls.Add(this.tbSmallTimeWindowSize);
            this.Controls.Add(this.tbDataChannels);
            this.Controls.Add(this.tbTimeWindowSize);
            this.Controls.Add(this.tbDatabase);
            this.Controls.Add(this.tbLargeWindowSize);
            this.Controls.Add(this.tbSmallWindowSize);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.btnDatabaseBrowse);
            this.Controls.Add(this.pbProgressBar);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.cmbLinesToProcess);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.lbxDataChannels);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.cmbTime);
            this.Controls.Add(this.label2);
            this.Name = "aetcsoilmetaldiscrim";
            this.Text = "Soil-Metal Discrimination";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        //Add the ‘CGXAttribute’ attribute to the public entry point method
        [CGXAttribute("")]
        public void Run()
        {
            // The dialog is shown only in interactive mode; otherwise Run returns without reading
            // or saving any setting.
            if (1 == CSYS.iInteractive())
            {
                try
                {
                    // Must run before ShowDialog so the controls are seeded with stored or default
                    // values when the form appears.
                    GetOldParameters();

                    this.ShowDialog();

                } //try 
                catch (Exception ex)
                {
                    // Exceptions with an empty message are swallowed without a message box.
                    if (ex.Message.Length > 0)
                    {
                        MessageBox.Show(ex.Message, "AETCMETALSOLIDISCRIM", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                } //catch
            } //if
            return;
        }

        private void btnOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Any failed check aborts here, so Execute and SetParameters run only on valid
                // input.
                ValidateAllInput();

                Execute();

                // Settings are stored only after Execute succeeds, so a failed run leaves the
                // previously saved parameters unchanged.
                SetParameters();

                Close();

            } //try  
            catch (Exception ex)
            {
                // Releases whatever handles are still held when a step fails part way through.
                if (hSDB != null) hSDB.Dispose();
                if (hVV != null) hVV.Dispose();
                if (hVA != null) hVA.Dispose();
                if (hVABefore != null) hVABefore.Dispose();
                if (hVVBefore != null) hVVBefore.Dispose();
                    
                if (ex.Message.Length > 0)
                {
                    MessageBox.Show(ex.Message, "AETCMETALSOLIDISCRIM", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Resets the progress bar so a retry starts from zero.
                pbProgressBar.Value = 0;
            } //catch

            return;
        }

        private void ValidateAllInput()
        {
            // Changing the text raises tbDatabase_TextChanged, which rebuilds sDatabase and
            // refills the channel lists. For example, typing "survey" becomes "survey.gdb" here,
            // and sDatabase then points to survey.gdb in the previous folder.
            tbDatabase.Text = tbDatabase.Text.Trim();
            if (!tbDatabase.Text.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase))
            {
                tbDatabase.Text += ".gdb";
            }
            // Checks sDatabase, not the box text, so it relies on the rebuild above having already
            // run.
            if (!File.Exists(sDatabase))
            {
                CSYS.Abort("Could not find database file " + sDatabase);
            }

            // Check for selected lines in selected database(s).
            if (cmbLinesToProcess.Text.Equals("Selected lines"))
            {
                // The same open logic as GetSiteDB: lock the editor's copy if the database is
                // loaded, otherwise open it directly.
                if (1 == CEDB.iLoaded(sDatabase))
                {
                    hESDB = CEDB.Load(sDatabase);
                    hSDB = hESDB.Lock();
                }
                else
                {
                    hSDB = CDB.Open(sDatabase, "SUPER", "");
                }

                // If the first selected line is not a valid line, no lines are selected.
                int line = hSDB.FirstSelLine();
                if (1 != hSDB.iIsLineValid(line))
                {
                    // The handle is released before aborting so the database is not left locked.
                    ReleaseSiteDB(sDatabase);
                    CSYS.Abort("There are no selected lines in the database.");
                }

                ReleaseSiteDB(sDatabase);
            }

            // Check Small Data Measurement Distance Window Size is well formed. No check for greater than zero 
            // so user can have a window whose only witness is the closest datum (which can awlays be changed at a later date
            tbSmallWindowSize.Text = tbSmallWindowSize.Text.Trim();
            // Accepts signs, a decimal point and surrounding spaces in the current culture, so
            // "-5" and " 2.5 " pass. "1e3", "1,000" and an empty box fail, because exponents and
            // thousands separators are not allowed.
            if (!isNumeric(tbSmallWindowSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
            {
                CSYS.Abort("The \"Size of small distance window\" must be a number.");
            }

            // Check Large Data Measurement Distance Window Size is well formed. No check for greater than zero 
            // so user can have a window whose only witness is the closest datum (which can awlays be changed at a later date
            tbLargeWindowSize.Text = tbLargeWindowSize.Text.Trim();
            // The three checks below follow the same rules for the other window sizes.
            if (!isNumeric(tbLargeWindowSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
            {
                CSYS.Abort("The \"Size of large distance window\" must be a number.");
            }

            // Check Small Data Measurement Time Window Size is well formed. No check for greater than zero 
            // so user can have a window whose only witness is the closest datum (which can awlays be changed at a later date
            tbSmallTimeWindowSize.Text = tbSmallTimeWindowSize.Text.Trim();
            if (!isNumeric(tbSmallTimeWindowSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
            {
                CSYS.Abort("The \"Size of small time window\" must be a number.");
            }

            // Check Large Data Measurement Time Window Size is well formed. No check for greater than zero 
            // so user can have a window whose only witness is the closest datum (which can awlays be changed at a later date
            tbTimeWindowSize.Text = tbTimeWindowSize.Text.Trim();
            if (!isNumeric(tbTimeWindowSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
            {
                CSYS.Abort("The \"Size of large time window\" must be a number.");
            }

            // Check for the soil vector input file if the user checked "Provide a soil vector". 
            // The soil vector file is expected to be called soilvector.txt.
            if (cbProvideCustomSoilVector.Checked)
            {
                // Looks only in the current directory, because the name has no folder.
                if (!File.Exists(sSoilVectorTextFile))
                {
                    // Answering Yes clears the checkbox and continues with the defaults. Answering
                    // No ends the script through CSYS.Exit.
                    if (DialogResult.Yes == MessageBox.Show("You wish to provide a custom soil vector, but the input file \"" + sSoilVectorTextFile + "\" does not exist. Use defaults?", 
                        "AETCMETALSOLIDISCRIM", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
                    {
                        cbProvideCustomSoilVector.Checked = false;
                    }
                    else
                    {
                        CSYS.Exit();
                    }
                }
            }

            return;
        }

        private void GetOldParameters()
        {
            // One buffer is reused for every parameter read below.
            string sTemp = "";

            // Get the database and fill the time and data combo boxes
            if (1 == CEDB.iHaveCurrent())
            {
                // A database that is current in the editor takes priority over the stored DATABASE
                // parameter.
                hESDB = CEDB.Current();
                hESDB.IGetName(ref sDatabase);
                tbDatabase.Text = Path.GetFileName(sDatabase);
                FillTimeChannelComboBox();
                FillDataChannelsListBox();
            }
            else
            {
                // Without a current database, the last saved path is used, and the lists are
                // filled only if that path is non-empty.
                CSYS.GtString("AETCMETALSOLIDISCRIM", "DATABASE", ref sDatabase);
                if (sDatabase.Length > 0)
                {
                    tbDatabase.Text = Path.GetFileName(sDatabase);
                    FillTimeChannelComboBox();
                    FillDataChannelsListBox();
                }
            }

            // The items must exist before Text is set, because a DropDownList combo can only
            // select an existing item.
            FillLinesToProcessComboBox();
            CSYS.GtString("AETCMETALSOLIDISCRIM", "LINESTOPROCESS", ref sTemp);
            if (sTemp.Length > 0)
            {
                cmbLinesToProcess.Text = sTemp;
            }
            else
            {
                // Falls back to "Selected lines" when no setting was stored.
                cmbLinesToProcess.Text = "Selected lines";  // just make a guess as to what the user wanted and insert into combo box
            }

            CSYS.GtString("AETCMETALSOLIDISCRIM", "TIME", ref sTemp);
            if (sTemp.Length > 0)
            {
                cmbTime.Text = sTemp;
            }

            // DATACHANNEL0 is used as the test for whether any channel selection was ever saved.
            CSYS.GtString("AETCMETALSOLIDISCRIM", "DATACHANNEL0", ref sTemp);
            if (sTemp.Length > 0)
            {
                CSYS.GtString("AETCMETALSOLIDISCRIM", "NUMDATACHANNELS", ref sTemp);
                // Convert.ToInt32 throws on a non-numeric count, and the exception reaches the
                // catch in Run.
                int iNumDataChannels = System.Convert.ToInt32(sTemp);
                for (int i = 0; i < iNumDataChannels; i++)
                {
                    CSYS.GtString("AETCMETALSOLIDISCRIM", "DATACHANNEL" + Convert.ToString(i), ref sTemp);
                    // In this multi-select list, each assignment adds the named channel to the
                    // selection and can raise ListBox_SelectionChanged, which reopens the
                    // database.
                    lbxDataChannels.SelectedItem = sTemp;
                }
            }
            
            // Get the text boxes.
            CSYS.GtString("AETCMETALSOLIDISCRIM", "SMALLWINDOWSIZE", ref sTemp);
            if (sTemp.Length > 0)
            {
                tbSmallWindowSize.Text = sTemp;
            }
            else
            {
                // Default sizes when none are stored: 5 and 10 for distance, 150 and 300 for time.
                tbSmallWindowSize.Text = "5";   // seed the window size with a guess
            }

            CSYS.GtString("AETCMETALSOLIDISCRIM", "LARGEWINDOWSIZE", ref sTemp);
            if (sTemp.Length > 0)
            {
                tbLargeWindowSize.Text = sTemp;
            }
            else
            {
                tbLargeWindowSize.Text = "10";   // seed the window size with a guess
            }

            CSYS.GtString("AETCMETALSOLIDISCRIM", "SMALLTIMEWINDOWSIZE", ref sTemp);
            if (sTemp.Length > 0)
            {
                tbSmallTimeWindowSize.Text = sTemp;
            }
            else
            {
                tbSmallTimeWindowSize.Text = "150";   // seed the window size with a guess
            }

            CSYS.GtString("AETCMETALSOLIDISCRIM", "TIMEWINDOWSIZE", ref sTemp);
            if (sTemp.Length > 0)
            {
                tbTimeWindowSize.Text = sTemp;
            }
            else
            {
                tbTimeWindowSize.Text = "300";   // seed the window size with a guess
            }

            CSYS.GtString("AETCMETALSOLIDISCRIM", "PROVIDECUSTOMSOILVECTOR", ref sTemp);
            // Only the exact text "Yes" checks the box; any other stored value leaves it
            // unchecked.
            if (sTemp.Equals("Yes"))
            {
                cbProvideCustomSoilVector.Checked = true;
            }
            else
            {
                cbProvideCustomSoilVector.Checked = false;
            }

            return;
        }

        private void SetParameters()
        {
            // Stores the full path, so the next run can restore the folder as well as the name.
            CSYS.SetString("AETCMETALSOLIDISCRIM", "DATABASE", sDatabase);

            CSYS.SetString("AETCMETALSOLIDISCRIM", "LINESTOPROCESS", cmbLinesToProcess.Text);

            CSYS.SetString("AETCMETALSOLIDISCRIM", "TIME", cmbTime.Text);

            // Names are written as DATACHANNEL0, DATACHANNEL1 and so on, in the list's selection
            // order.
            for (int i = 0; i < lbxDataChannels.SelectedItems.Count; i++)
            {
                CSYS.SetString("AETCMETALSOLIDISCRIM", "DATACHANNEL" + Convert.ToString(i), System.Convert.ToString(lbxDataChannels.SelectedItems[i]));
            }
            // The count bounds the restore loop in GetOldParameters, so older entries beyond the
            // count are never read back.
            CSYS.SetString("AETCMETALSOLIDISCRIM", "NUMDATACHANNELS", System.Convert.ToString(lbxDataChannels.SelectedItems.Count));

            CSYS.SetString("AETCMETALSOLIDISCRIM", "SMALLWINDOWSIZE", tbSmallWindowSize.Text);

            CSYS.SetString("AETCMETALSOLIDISCRIM", "LARGEWINDOWSIZE", tbLargeWindowSize.Text);

            CSYS.SetString("AETCMETALSOLIDISCRIM", "SMALLTIMEWINDOWSIZE", tbSmallTimeWindowSize.Text);

            CSYS.SetString("AETCMETALSOLIDISCRIM", "TIMEWINDOWSIZE", tbTimeWindowSize.Text);

            if (cbProvideCustomSoilVector.Checked)
            {
                CSYS.SetString("AETCMETALSOLIDISCRIM", "PROVIDECUSTOMSOILVECTOR", "Yes");
            }
            else
            {
                CSYS.SetString("AETCMETALSOLIDISCRIM", "PROVIDECUSTOMSOILVECTOR", "No");
            }

            return;
        }

        private void FillLinesToProcessComboBox()
        {
            // Clears first so repeated calls do not duplicate the two choices.
            cmbLinesToProcess.Items.Clear();
            cmbLinesToProcess.Items.Add("Selected lines");
            cmbLinesToProcess.Items.Add("All lines");
        }

        private void FillTimeChannelComboBox()
        {
            try
            {
                cmbTime.Items.Clear();
                // When the file does not exist, the combo stays empty and the database is never
                // opened.
                if (File.Exists(sDatabase))
                {
                    GetSiteDB(sDatabase);

                    hLST = CLST.Create(4096);
                    // Lists the channel symbols and sorts them ascending, ignoring case.
                    hSDB.SymbLST(hLST, (int)DB_SYMB_TYPE.CHAN);  // DB_SYMB_TYPE_CHAN
                    hLST.Sort((int)LST_SORT_TYPE.ASCENDING, (int)LST_SORT_FLAGS.NOCASE);  // LST_SORT_ASCENDING & LST_SORT_NOCASE
                    for (int i = 0; i < hLST.iSize(); i++)
                    {
                        string sChannel = "";
                        // Reads column 0 of each list entry, which holds the channel name.
                        hLST.GtItem(0, i, ref sChannel);
                        cmbTime.Items.Add(sChannel);
                    }
                    hLST.Dispose();

                    ReleaseSiteDB(sDatabase);
                }
            } //try         
            catch (Exception ex)
            {
                // Failures are reported but not rethrown, so the dialog stays usable with whatever
                // was filled.
                if (hLST != null) hLST.Dispose();
                if (hSDB != null) hSDB.Dispose();

                MessageBox.Show("Error filling combo-box." + ex.Message, "AETCMETALSOLIDISCRIM", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return;
        }

        private void FillDataChannelsListBox()
        {
            try
            {
                // Clearing the items also drops any existing selection, so the channel choice has
                // to be made again after each refill.
                lbxDataChannels.Items.Clear();
                if (File.Exists(sDatabase))
                {
                    GetSiteDB(sDatabase);

                    hLST = CLST.Create(4096);
                    hSDB.SymbLST(hLST, (int)DB_SYMB_TYPE.CHAN);  // DB_SYMB_TYPE_CHAN
                    hLST.Sort((int)LST_SORT_TYPE.ASCENDING, (int)LST_SORT_FLAGS.NOCASE);  // LST_SORT_ASCENDING & LST_SORT_NOCASE
                    for (int i = 0; i < hLST.iSize(); i++)
                    {
                        string sChannel = "";
                        hLST.GtItem(0, i, ref sChannel);
                        lbxDataChannels.Items.Add(sChannel);
                    }
                    hLST.Dispose();

                    ReleaseSiteDB(sDatabase);
                }
            } //try         
            catch (Exception ex)
            {
                if (hLST != null) hLST.Dispose();
                if (hSDB != null) hSDB.Dispose();

                MessageBox.Show("Error filling list-box." + ex.Message, "AETCMETALSOLIDISCRIM", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return;
        }

        // Called to test to see if a string is a number.
        private bool isNumeric(String sInput, System.Globalization.NumberStyles NumberStyle)
        {
            Double result; //Holds the returned double (ignored).  
            // TryParse is used only for its success flag; the parsed value is discarded.
            return Double.TryParse(sInput, NumberStyle, CultureInfo.CurrentCulture, out result);
        }

        private void btnDatabaseBrowse_Click(object sender, System.EventArgs e)
        {
            try
            {
                // A fresh dialog is created on each click, replacing the field.
                OpenFileDialog = new OpenFileDialog();
                OpenFileDialog.DefaultExt = "gdb";
                // A name that does not exist can be typed; the iFileExist check after the dialog
                // then rejects it.
                OpenFileDialog.CheckFileExists = false;
                OpenFileDialog.CheckPathExists = true;
                OpenFileDialog.ValidateNames = true;
                OpenFileDialog.Filter = "Ixritra Database (*.gdb)|*.gdb";
                OpenFileDialog.RestoreDirectory = true;
                // Seeds the dialog with the current database's folder and name.
                if (sDatabase.Length > 0)
                {
                    OpenFileDialog.FileName = Path.GetFileName(sDatabase);
                    OpenFileDialog.InitialDirectory = Path.GetDirectoryName(sDatabase);
                    // A bare file name has an empty directory, so the dialog starts in the path
                    // from CSYS.IGetPath(0), or ".\\" if that path is empty.
                    if (null == Path.GetDirectoryName(sDatabase) || 0 == OpenFileDialog.InitialDirectory.Length)
                    {
                        String sCWD = "";
                        CSYS.IGetPath(0, ref sCWD);
                        if (sCWD.Length > 0)
                        {
                            OpenFileDialog.InitialDirectory = sCWD;
                        }
                        else
                        {
                            OpenFileDialog.InitialDirectory = ".\\";
                        }
                    }
                }

                DialogResult Result = OpenFileDialog.ShowDialog();
                if (DialogResult.OK == Result)
                {
                    // The full path is stored before tbDatabase changes, so tbDatabase_TextChanged
                    // combines the new folder with the new name.
                    sDatabase = OpenFileDialog.FileName;
                    if (0 == CSYS.iFileExist(sDatabase))
                    {
                        GeoEngine.Core.GXNet.CSYS.Abort("Could not find chosen file.");
                    }
                    // Read-only databases are rejected here.
                    if (FileAttributes.ReadOnly == (System.IO.File.GetAttributes(sDatabase) & FileAttributes.ReadOnly))
                    {
                        CSYS.Abort("The chosen database file is Read-Only - Please try again.");
                    }

                    // The same name in another folder leaves the text as it was: refill the channel lists here
                    if (tbDatabase.Text.Equals(Path.GetFileName(OpenFileDialog.FileName).Trim()))
                    {
                        tbDatabase_TextChanged(tbDatabase, EventArgs.Empty);
                    }
                    tbDatabase.Text = Path.GetFileName(OpenFileDialog.FileName).Trim();
                }
            }
            catch (Exception ex)
            {
                // Handle exception if file not found
                MessageBox.Show("Error browsing for Database file." + ex.Message, "AETCMETALSOLIDISCRIM", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        // called when help button is pressed
        private void btnHelp_Click(object sender, EventArgs e)
        {
            try
            {
                // Opens the help topic for this dialog.
                CSYS.DisplayHelp("geocsusace_gxnet", "IXRITRA_GX_CS_DALNORIA_AETCMETALSOLIDISCRIM_RUN");
            } //try
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Error launching help topic for GXNAME (" + ex.Message + ")", "AETCMETALSOLIDISCRIM", MessageBoxButtons.OK, MessageBoxIcon.Error);
            } //catch
        }

        /// <summary>
        /// Checks only that each field is filled and at least one channel is chosen; numeric checks
        /// wait for ValidateAllInput.
        /// </summary>
        private bool isValidEntries()
        {
            // Check that no fields are empty before enabling the OK button
            if (tbDatabase.Text.Length > 0 && cmbLinesToProcess.Text.Length > 0 && cmbTime.Text.Length > 0 && lbxDataChannels.SelectedItems.Count > 0
                && tbSmallWindowSize.Text.Length > 0 && tbLargeWindowSize.Text.Length > 0 && tbSmallTimeWindowSize.Text.Length > 0 && tbTimeWindowSize.Text.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shared by the window-size boxes and both combos, so any edit re-evaluates whether OK is
        /// enabled.
        /// </summary>
        private void Fields_TextChanged(object sender, System.EventArgs e)
        {
            // Check that no fields are empty before enabling the OK button
            if (isValidEntries())
            {
                btnOK.Enabled = true;
            }
            else
            {
                btnOK.Enabled = false;
            }
        }

        private void tbDatabase_TextChanged(object sender, System.EventArgs e)
        {
            // If db path has been defined, then enter path as droped by scripting for default fill in
            if (sDatabase.Length > 0)
            {
                // Keeps the old folder and swaps in the typed name: with "C:\data\a.gdb" and text
                // "b.gdb", the result is "C:\data\b.gdb". A rooted text such as "D:\x\c.gdb" wins
                // outright, because Path.Combine returns a rooted second argument.
                sDatabase = Path.Combine(Path.GetDirectoryName(sDatabase), tbDatabase.Text);
            }
            else
            {
                sDatabase = Path.GetFullPath(tbDatabase.Text);
            }

            // The lists are rebuilt for the new database, which clears any channel selection.
            FillTimeChannelComboBox();
            FillDataChannelsListBox();

            // Clears the summary to match the list, whose selection was just cleared.
            tbDataChannels.Text = "";

            // Check that no fields are empty before enabling the OK button
            btnOK.Enabled = false;
            if (isValidEntries())
            {
                btnOK.Enabled = true;
            }
            else
            {
                btnOK.Enabled = false;
            }
        }

        private void ListBox_SelectionChanged(object sender, System.EventArgs e)
        {
            // The channels will be concatenated together, in the order they are displayed - insert then into a string and display that
            if (1 == CEDB.iLoaded(sDatabase))
            {
                // The database is opened on every selection change so each channel's array size
                // can be checked.
                hESDB = CEDB.Load(sDatabase);
                hSDB = hESDB.Lock();
            }
            else
            {
                hSDB = CDB.Open(sDatabase, "SUPER", "");
            }
            string sChannels = "";
            for (int i = 0; i < lbxDataChannels.SelectedItems.Count; i++)
            {
                // Looks up the channel symbol by its displayed name.
                int iChannel = hSDB.FindSymb(Convert.ToString(lbxDataChannels.SelectedItems[i]), (int)DB_SYMB_TYPE.CHAN);
                // An array channel is shown alone and ends the loop. For example, selecting "Cu"
                // and then an array channel "EM" shows only "EM".
                if (hSDB.iGetChanArraySize(iChannel) > 1)
                {
                    sChannels = Convert.ToString(lbxDataChannels.SelectedItems[i]);
                    bVAChannelSelected = true;
                    break;
                }

                // Concatenate the input channels and display
                if (0 != i)
                {
                    // Plain channels are joined with "; ", so "Cu" and "Fe" display as "Cu; Fe".
                    sChannels += "; ";
                }
                sChannels += (lbxDataChannels.SelectedItems[i]);
                bVAChannelSelected = false;
            }
            tbDataChannels.Text = sChannels;
            // Released before enabling OK; each selection change opens and closes the database
            // once.
            ReleaseSiteDB(sDatabase);

            // Check that no fields are empty before enabling the OK button
            if (isValidEntries())
            {
                btnOK.Enabled = true;
            }
            else
            {
                btnOK.Enabled = false;
            }
        }

        /// <summary>
        /// Every caller must follow this with ReleaseSiteDB on the same path so the editor lock and
        /// the handle are released.
        /// </summary>
        private void GetSiteDB(string sDB)
        {
            // A database loaded in the editor is locked through its editor handle instead of being
            // opened a second time.
            if (1 == CEDB.iLoaded(sDB))
            {
                hESDB = CEDB.Load(sDB);
                hSDB = hESDB.Lock();
            }
            else
            {
                // Otherwise it is opened directly with the "SUPER" account and an empty password.
                hSDB = CDB.Open(sDB, "SUPER", "");
            }
            return;
        }

        /// <summary>
        /// Must be given the same path as GetSiteDB, because the loaded check here decides whether
        /// hESDB is unlocked.
        /// </summary>
        private void ReleaseSiteDB(string sDB)
        {
            // hESDB is unlocked only for an editor-loaded database, and hSDB is disposed in both
            // cases.
            if (1 == CEDB.iLoaded(sDB)) hESDB.UnLock();
            hSDB.Dispose();
            return;
        }
    } //class
} //namespace
