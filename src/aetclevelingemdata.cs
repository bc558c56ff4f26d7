/*
 * Provides a Windows Forms dialog that collects settings for leveling EM channels in a database
 * and remembers them between runs through CSYS.GtString and CSYS.SetString under the
 * "AETCLEVELINGEMDATA" group. Run restores the saved values into the controls and shows the form.
 * Changing the database name rebuilds the full path in sDatabase and refills the channel lists,
 * while every field change re-runs isValidEntries to enable or disable OK. OK validates the input,
 * calls Execute, saves the settings and closes. Database access goes through GetSiteDB and
 * ReleaseSiteDB, which share the hSDB and hESDB fields and must be called as a pair.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.IO;

using Ixritra.DotNetTools.GXNETWindowsForm;

using GeoEngine.Core.GXNet;
using Ixritra.Desktop.GXNet;

namespace Ixritra.GX.CS.dalnoria
{
	/// <summary>
	/// GX Name: 'aetclevelingemdata_gxnet.gx'
	/// <para>
	/// This window builds a GUI that allows the user to level EM survey data stored in a database.
	/// The user selects the lines to process, a time channel, the data channels and a leveling
	/// method (mean, minimum or mode) together with its window sizes.
	/// </para>
	/// </summary>
	public partial class aetclevelingemdata : Ixritra.DotNetTools.GXNETWindowsForm.GXNETWindowsForm
	{
		/// <summary>
		/// Wraps the handle passed to the int constructor and is released in Dispose.
		/// </summary>
		protected CGXNETCore        m_hGxNet = null; // --- MUST BE PRESENT TO SUPPORT IXRITRA INTERACTION ---
		protected CDB				hSDB;
		protected CEDB				hESDB;
		protected CLST				hLST;
		protected CVV				hVV;
		protected CVA				hVA;
		protected CVA				hVABefore;
		protected CVV				hVVBefore;
		/// <summary>
		/// Full path of the database; tbDatabase shows only the file name, and
		/// tbDatabase_TextChanged rebuilds this path from it.
		/// </summary>
		protected string			sDatabase;
		/// <summary>
		/// Set by ListBox_SelectionChanged to true when the first multi-element channel it meets is
		/// selected, and to false after each single-element channel before that.
		/// </summary>
		protected bool				bVAChannelSelected;
		private System.Windows.Forms.TextBox tbDatabase;
		private System.Windows.Forms.TextBox tbLargeWindowSize;
		private System.Windows.Forms.TextBox tbSmallWindowSize;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cmbTime;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button btnDatabaseBrowse;
		private System.Windows.Forms.TextBox tbTriangleSize;
		private System.Windows.Forms.TextBox tbBinSize;
		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.ComboBox cmbLevelingMethod;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.TextBox tbTimeWindowSize;
		private System.Windows.Forms.Label lbTriangleSize;
		private System.Windows.Forms.Label lbBinSize;
		private System.Windows.Forms.ListBox lbxDataChannels;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tbDataChannels;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.ComboBox cmbLinesToProcess;
		private System.Windows.Forms.ProgressBar pbProgressBar;
		private System.Windows.Forms.TextBox tbSmallTimeWindowSize;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.OpenFileDialog OpenFileDialog;

		public aetclevelingemdata ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Chains to the parameterless constructor so the controls exist before the handle is
		/// wrapped.
		/// </summary>
		public aetclevelingemdata (int i)
			: this()
		{
            m_hGxNet = new CGXNETCore((IntPtr)i);
        }

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) { // BEWARNED - Standard handling pattern.
			// The lock keeps two Dispose calls from both disposing m_hGxNet, since it is set to
			// null inside the same lock.
			lock (this) {
				if (m_hGxNet != null) m_hGxNet.Dispose();
				m_hGxNet = null;
			}
			if (disposing && components != null) components.Dispose();
			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tbDatabase = new System.Windows.Forms.TextBox();
			this.tbLargeWindowSize = new System.Windows.Forms.TextBox();
			this.tbSmallWindowSize = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cmbTime = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.btnDatabaseBrowse = new System.Windows.Forms.Button();
			this.tbTriangleSize = new System.Windows.Forms.TextBox();
			this.lbTriangleSize = new System.Windows.Forms.Label();
			this.tbBinSize = new System.Windows.Forms.TextBox();
			this.lbBinSize = new System.Windows.Forms.Label();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.label7 = new System.Windows.Forms.Label();
			this.cmbLevelingMethod = new System.Windows.Forms.ComboBox();
			this.tbTimeWindowSize = new System.Windows.Forms.TextBox();
			this.label8 = new System.Windows.Forms.Label();
			this.lbxDataChannels = new System.Windows.Forms.ListBox();
			this.tbDataChannels = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.cmbLinesToProcess = new System.Windows.Forms.ComboBox();
			this.pbProgressBar = new System.Windows.Forms.ProgressBar();
			this.tbSmallTimeWindowSize = new System.Windows.Forms.TextBox();
			this.label9 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// tbDatabase
			// 
			this.tbDatabase.BackColor = System.Drawing.SystemColors.Window;
			this.tbDatabase.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.tbDatabase.Location = new System.Drawing.Point(192, 24);
			this.tbDatabase.Name = "tbDatabase";
			this.tbDatabase.Size = new System.Drawing.Size(159, 21);
			this.tbDatabase.TabIndex = 3;
			this.tbDatabase.Text = "";
			this.tbDatabase.TextChanged += new System.EventHandler (this.tbDatabase_TextChanged);
			// 
			// tbLargeWindowSize
			// 
			this.tbLargeWindowSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbLargeWindowSize.Location = new System.Drawing.Point(192, 228);
			this.tbLargeWindowSize.Name = "tbLargeWindowSize";
			this.tbLargeWindowSize.Size = new System.Drawing.Size(159, 21);
			this.tbLargeWindowSize.TabIndex = 11;
			this.tbLargeWindowSize.Text = "";
			this.tbLargeWindowSize.TextChanged += new System.EventHandler (this.Fields_TextChanged);
			// 
			// tbSmallWindowSize
			// 
			this.tbSmallWindowSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbSmallWindowSize.Location = new System.Drawing.Point(192, 276);
			this.tbSmallWindowSize.Name = "tbSmallWindowSize";
			this.tbSmallWindowSize.Size = new System.Drawing.Size(159, 21);
			this.tbSmallWindowSize.TabIndex = 10;
			this.tbSmallWindowSize.Text = "";
			this.tbSmallWindowSize.TextChanged += new System.EventHandler (this.Fields_TextChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 228);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(186, 22);
			this.label1.TabIndex = 63;
			this.label1.Text = "Measurement distance window size";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(33, 276);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(153, 22);
			this.label3.TabIndex = 61;
			this.label3.Text = "Change distance window size";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(99, 72);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(88, 22);
			this.label5.TabIndex = 59;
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
			this.cmbTime.SelectedValueChanged += new System.EventHandler (this.Fields_TextChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(90, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(96, 20);
			this.label2.TabIndex = 57;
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
			this.btnDatabaseBrowse.Click += new System.EventHandler (this.btnDatabaseBrowse_Click);
			// 
			// tbTriangleSize
			// 
			this.tbTriangleSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbTriangleSize.Location = new System.Drawing.Point(192, 324);
			this.tbTriangleSize.Name = "tbTriangleSize";
			this.tbTriangleSize.Size = new System.Drawing.Size(159, 21);
			this.tbTriangleSize.TabIndex = 13;
			this.tbTriangleSize.Text = "";
			this.tbTriangleSize.TextChanged += new System.EventHandler (this.Fields_TextChanged);
			// 
			// lbTriangleSize
			// 
			this.lbTriangleSize.Location = new System.Drawing.Point(78, 324);
			this.lbTriangleSize.Name = "lbTriangleSize";
			this.lbTriangleSize.Size = new System.Drawing.Size(108, 22);
			this.lbTriangleSize.TabIndex = 66;
			this.lbTriangleSize.Text = "Size of triangle";
			this.lbTriangleSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tbBinSize
			// 
			this.tbBinSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbBinSize.Location = new System.Drawing.Point(192, 348);
			this.tbBinSize.Name = "tbBinSize";
			this.tbBinSize.Size = new System.Drawing.Size(159, 21);
			this.tbBinSize.TabIndex = 14;
			this.tbBinSize.Text = "";
			this.tbBinSize.TextChanged += new System.EventHandler (this.Fields_TextChanged);
			// 
			// lbBinSize
			// 
			this.lbBinSize.Location = new System.Drawing.Point(78, 348);
			this.lbBinSize.Name = "lbBinSize";
			this.lbBinSize.Size = new System.Drawing.Size(108, 22);
			this.lbBinSize.TabIndex = 69;
			this.lbBinSize.Text = "Size of bin";
			this.lbBinSize.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnHelp.Location = new System.Drawing.Point(255, 387);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(60, 21);
			this.btnHelp.TabIndex = 2;
			this.btnHelp.Text = "&Help";
			this.btnHelp.Click += new System.EventHandler (this.btnHelp_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(165, 387);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(60, 21);
			this.btnCancel.TabIndex = 1;
			this.btnCancel.Text = "&Cancel";
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Enabled = false;
            this.btnOK.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.btnOK.Location = new System.Drawing.Point(78, 387);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(60, 21);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "&OK";
			this.btnOK.Click += new System.EventHandler (this.btnOK_Click);
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(99, 204);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(88, 22);
			this.label7.TabIndex = 71;
			this.label7.Text = "Leveling method";
			this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbLevelingMethod
			// 
            this.cmbLevelingMethod.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbLevelingMethod.Location = new System.Drawing.Point(192, 204);
            this.cmbLevelingMethod.MaxDropDownItems = 100;
			this.cmbLevelingMethod.Name = "cmbLevelingMethod";
			this.cmbLevelingMethod.Size = new System.Drawing.Size(160, 21);
			this.cmbLevelingMethod.TabIndex = 9;
			this.cmbLevelingMethod.SelectedValueChanged += new System.EventHandler (this.LevelingMethod_SelectedValueChanged);
			// 
			// tbTimeWindowSize
			// 
			this.tbTimeWindowSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbTimeWindowSize.Location = new System.Drawing.Point(192, 252);
			this.tbTimeWindowSize.Name = "tbTimeWindowSize";
			this.tbTimeWindowSize.Size = new System.Drawing.Size(159, 21);
			this.tbTimeWindowSize.TabIndex = 12;
			this.tbTimeWindowSize.Text = "";
			this.tbTimeWindowSize.TextChanged += new System.EventHandler (this.Fields_TextChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(18, 252);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(168, 22);
			this.label8.TabIndex = 73;
			this.label8.Text = "Measurement time window size";
			this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbxDataChannels
			// 
			this.lbxDataChannels.Location = new System.Drawing.Point(192, 117);
			this.lbxDataChannels.Name = "lbxDataChannels";
			this.lbxDataChannels.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.lbxDataChannels.Size = new System.Drawing.Size(159, 82);
			this.lbxDataChannels.TabIndex = 8;
			this.lbxDataChannels.SelectedIndexChanged += new System.EventHandler (this.ListBox_SelectionChanged);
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
			this.tbDataChannels.Text = "";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(81, 96);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(105, 20);
			this.label4.TabIndex = 75;
			this.label4.Text = "Input data channels";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(99, 48);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(88, 22);
			this.label6.TabIndex = 77;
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
			this.cmbLinesToProcess.SelectedValueChanged += new System.EventHandler (this.Fields_TextChanged);
			// 
			// pbProgressBar
			// 
			this.pbProgressBar.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pbProgressBar.Location = new System.Drawing.Point(12, 423);
			this.pbProgressBar.Name = "pbProgressBar";
			this.pbProgressBar.Size = new System.Drawing.Size(369, 20);
			this.pbProgressBar.Step = 1;
			this.pbProgressBar.TabIndex = 97;
			// 
			// tbSmallTimeWindowSize
			// 
			this.tbSmallTimeWindowSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tbSmallTimeWindowSize.Location = new System.Drawing.Point(192, 300);
			this.tbSmallTimeWindowSize.Name = "tbSmallTimeWindowSize";
			this.tbSmallTimeWindowSize.Size = new System.Drawing.Size(159, 21);
			this.tbSmallTimeWindowSize.TabIndex = 98;
			this.tbSmallTimeWindowSize.Text = "";
			this.tbSmallTimeWindowSize.TextChanged += new System.EventHandler (this.Fields_TextChanged);
			// 
			// label9
			// 
			this.label9.Location = new System.Drawing.Point(48, 300);
			this.label9.Name = "label9";
			this.label9.Size = new System.Drawing.Size(138, 22);
			this.label9.TabIndex = 99;
			this.label9.Text = "Change time window size";
			this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// aetclevelingemdata
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
			this.ClientSize = new System.Drawing.Size(393, 454);
			this.Controls.Add(this.tbSmallTimeWindowSize);
			this.Controls.Add(this.tbDataChannels);
			this.Controls.Add(this.tbTimeWindowSize);
			this.Controls.Add(this.tbBinSize);
			this.Controls.Add(this.tbTriangleSize);
			this.Controls.Add(this.tbDatabase);
			this.Controls.Add(this.tbLargeWindowSize);
			this.Controls.Add(this.tbSmallWindowSize);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.btnDatabaseBrowse);
			this.Controls.Add(this.pbProgressBar);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.cmbLinesToProcess);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.lbxDataChannels);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.cmbLevelingMethod);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.lbBinSize);
			this.Controls.Add(this.lbTriangleSize);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cmbTime);
			this.Controls.Add(this.label2);
			this.Name = "aetclevelingemdata";
			this.Text = "Leveling EM data";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Run the GX.
		/// </summary>
		[CGXAttribute("")]
		public void Run()
		{
			// --- ONLY IN INTERACTIVE MODE? ---
			if (CSYS.iInteractive () == 1)
			{
				// Saved parameters are loaded before ShowDialog so the controls are filled when
				// the form first appears.
				try
				{
					GetOldParameters ();
					ShowDialog ();
				}
				catch (Exception xe)
				{
					// Exceptions with an empty message are caught without showing a box.
					if (xe.Message.Length > 0)
						MessageBox.Show (xe.Message, "AETCLEVELINGEMDATA", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}			
		}

		/// <summary>
		/// Runs the steps in order: validation, Execute, saving the settings, then closing, so
		/// settings are saved only when the first two finish without throwing.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				ValidateAllInput ();
				Execute ();
				SetParameters ();
				Close ();
			}
			catch (Exception xe) 
			{
				// On any failure, each handle field that is not null is disposed and the progress
				// bar is reset to zero before the user can retry.
				if (hVV != null)
					hVV.Dispose ();
				if (hSDB != null)
					hSDB.Dispose ();
				if (hVA != null)
					hVA.Dispose ();
				if (hVABefore != null)
					hVABefore.Dispose ();
				if (hVVBefore != null)
					hVVBefore.Dispose ();

				if (xe.Message.Length > 0)
					MessageBox.Show (xe.Message, "AETCLEVELINGEMDATA", MessageBoxButtons.OK, MessageBoxIcon.Error);  // IGNORE WARNING
				
				pbProgressBar.Value = 0;
			}
		}

		/// <summary>
		/// Normalises the text boxes in place and reports each bad entry through CSYS.Abort with a
		/// message naming the field.
		/// </summary>
		private void ValidateAllInput ()
		{
			// Check chosen database file and append the .gdb extension if missing
			tbDatabase.Text = tbDatabase.Text.Trim ();
			// Appending ".gdb" changes tbDatabase.Text, which fires tbDatabase_TextChanged and
			// rebuilds sDatabase, so the File.Exists check below sees the completed path. For
			// example, "survey" becomes "survey.gdb".
			if (!tbDatabase.Text.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase))
				tbDatabase.Text += ".gdb";
			if (!File.Exists(sDatabase))
				CSYS.Abort ("Could not find database file " + sDatabase);
			
			// Check chosen database file has any selected lines
			if (cmbLinesToProcess.Text.Equals("Selected lines"))
			{
				// Opens the database the same way GetSiteDB does, either by locking the copy
				// already loaded in the editor or by opening the file directly.
				if (1 == CEDB.iLoaded(sDatabase))
				{
					hESDB = CEDB.Load(sDatabase);
					hSDB  = hESDB.Lock();
				}
				else
					hSDB = CDB.Open(sDatabase, "SUPER", "");
				// If no line is selected, the returned value fails iIsLineValid.
				int iLine = hSDB.FirstSelLine();
				if (1 != hSDB.iIsLineValid(iLine))
				{
					// The database is released before Abort so the lock or open handle is not left
					// behind on the error path; the normal path releases it on the next line.
					ReleaseSiteDB (sDatabase);
					CSYS.Abort ("There are no selected lines in the database.");
				}
				ReleaseSiteDB (sDatabase);
			}
			
			// Check numerical entry: Size of Small Distance Window
			tbSmallWindowSize.Text = tbSmallWindowSize.Text.Trim ();
			// isNumeric uses the current culture, so the decimal separator depends on the user's
			// settings; a leading sign is allowed, so "-5" passes, while an empty string fails.
			if (!isNumeric(tbSmallWindowSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
				CSYS.Abort ("The \"Size of small distance window\" must be a number.");

			// Check numerical entry: Size of Large Distance Window
			tbLargeWindowSize.Text = tbLargeWindowSize.Text.Trim ();
			if (!isNumeric(tbLargeWindowSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
				CSYS.Abort ("The \"Size of large distance window\" must be a number.");
			
			// Check numerical entry: Size of Small Time Window
			tbSmallTimeWindowSize.Text = tbSmallTimeWindowSize.Text.Trim ();
			if (!isNumeric(tbSmallTimeWindowSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
				CSYS.Abort ("The \"Size of small time window\" must be a number.");

			// Check numerical entry: Size of Large Time Window
			tbTimeWindowSize.Text = tbTimeWindowSize.Text.Trim ();
			if (!isNumeric(tbTimeWindowSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
				CSYS.Abort ("The \"Size of large time window\" must be a number.");
			
			// Triangle and bin sizes are checked only for Mode, since only that method shows and
			// requires them.
			if (cmbLevelingMethod.Text.Equals("Mode"))
			{
				// Check numerical entry: Size of Triangle
				tbTriangleSize.Text = tbTriangleSize.Text.Trim ();
				if (!isNumeric(tbTriangleSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
					CSYS.Abort ("The \"Size of triangle\" must be a number.");

				// Check numerical entry: Size of Bin
				tbBinSize.Text = tbBinSize.Text.Trim ();
				if (!isNumeric(tbBinSize.Text, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint))
					CSYS.Abort ("The \"Size of bin\" must be a number.");
			}
		}

		/// <summary>
		/// Restores the controls from the current editor database or the saved settings; the list
		/// and combo boxes are filled before their saved values are assigned so those values can
		/// match existing items.
		/// </summary>
		private void GetOldParameters ()
		{
			// Reused for every read below, so each read must refill it before it is tested.
			string sParameter = "";

			// Show parameters from current site database, if one is open
			if (1 == CEDB.iHaveCurrent ())
			{
				// An open database in the editor takes priority over the saved DATABASE value.
				hESDB = CEDB.Current();
				hESDB.IGetName(ref sDatabase);
				// Setting the text fires tbDatabase_TextChanged, which also refills the channel
				// lists from sDatabase.
				tbDatabase.Text = Path.GetFileName(sDatabase);

				FillTimeChannelComboBox ();
				FillDataChannelsListBox ();
			}
			else
			{
				// Database, if any were set from a previous use of this program
				CSYS.GtString("AETCLEVELINGEMDATA", "DATABASE", ref sDatabase);
				if (sDatabase.Length > 0)
				{
					tbDatabase.Text = Path.GetFileName(sDatabase);
					
					FillTimeChannelComboBox ();
					FillDataChannelsListBox ();
				}
			}
			
			// Lines To Process, if any were set from a previous use of this program
			FillLinesToProcessComboBox ();
			
			// When no saved value exists, "Selected lines" is the default.
			CSYS.GtString("AETCLEVELINGEMDATA", "LINESTOPROCESS", ref sParameter);
			if (sParameter.Length > 0)
				cmbLinesToProcess.Text = sParameter;
			else
				cmbLinesToProcess.Text = "Selected lines";
			
			// Time channel, if any were set from a previous use of this program
			CSYS.GtString("AETCLEVELINGEMDATA", "TIME", ref sParameter);
			if (sParameter.Length > 0)
				cmbTime.Text = sParameter;
		
			// Dependent channels
			CSYS.GtString("AETCLEVELINGEMDATA", "DATACHANNEL0", ref sParameter);
			
			// DATACHANNEL0 acts as a marker that channels were saved; the count then drives the
			// loop. For example, NUMDATACHANNELS "3" reads DATACHANNEL0 to DATACHANNEL2 and
			// selects each name in the list box.
			if (sParameter.Length > 0)
			{
				CSYS.GtString("AETCLEVELINGEMDATA", "NUMDATACHANNELS", ref sParameter);
				// Convert.ToInt32 throws if the saved count is not an integer, and Run's catch
				// reports it.
				int iNumber = Convert.ToInt32 (sParameter);
				
				for (int i = 0; i < iNumber; i ++)
				{
					CSYS.GtString("AETCLEVELINGEMDATA", "DATACHANNEL" + Convert.ToString(i), ref sParameter);
					lbxDataChannels.SelectedItem = sParameter;
				}
			}
		
			// Defaults below, used when no value is saved: Mean, windows of 5 and 10 for distance,
			// 150 and 300 for time, triangle 4 and bin 0.1.
			FillLevelingMethodComboBox ();
			CSYS.GtString("AETCLEVELINGEMDATA", "LEVELINGMETHOD", ref sParameter);
			if (sParameter.Length > 0)
				cmbLevelingMethod.Text = sParameter;
			else
				cmbLevelingMethod.Text = "Mean";
			
			// SmallWindowSize
			CSYS.GtString("AETCLEVELINGEMDATA", "SMALLWINDOWSIZE", ref sParameter);
			if (sParameter.Length > 0)
				tbSmallWindowSize.Text = sParameter;
			else
				tbSmallWindowSize.Text = "5";
			
			// LargeWindowSize
			CSYS.GtString("AETCLEVELINGEMDATA", "LARGEWINDOWSIZE", ref sParameter);
			if (sParameter.Length > 0)
				tbLargeWindowSize.Text = sParameter;
			else
				tbLargeWindowSize.Text = "10";
			
			// SmallTimeWindowSize
			CSYS.GtString("AETCLEVELINGEMDATA", "SMALLTIMEWINDOWSIZE", ref sParameter);
			if (sParameter.Length > 0)
				tbSmallTimeWindowSize.Text = sParameter;
			else
				tbSmallTimeWindowSize.Text = "150";
			
			// TimeWindowSize
			CSYS.GtString("AETCLEVELINGEMDATA", "TIMEWINDOWSIZE", ref sParameter);
			if (sParameter.Length > 0)
				tbTimeWindowSize.Text = sParameter;
			else
				tbTimeWindowSize.Text = "300";
			
			// Size of triangle
			CSYS.GtString("AETCLEVELINGEMDATA", "TRIANGLESIZE", ref sParameter);
			if (sParameter.Length > 0)
				tbTriangleSize.Text = sParameter;
			else
				tbTriangleSize.Text = "4";

			// Bin spacing
			CSYS.GtString("AETCLEVELINGEMDATA", "BINSIZE", ref sParameter);
			if (sParameter.Length > 0)
				tbBinSize.Text = sParameter;
			else
				tbBinSize.Text = "0.1";
		}

		/// <summary>
		/// Writes the same keys GetOldParameters reads, so the two must stay in step.
		/// </summary>
		private void SetParameters ()
		{
			CSYS.SetString("AETCLEVELINGEMDATA", "DATABASE", sDatabase);
			CSYS.SetString("AETCLEVELINGEMDATA", "LINESTOPROCESS", cmbLinesToProcess.Text);
			CSYS.SetString("AETCLEVELINGEMDATA", "TIME", cmbTime.Text);

			// Selected channels are stored as DATACHANNEL0 to DATACHANNELn-1, followed by the
			// count; for example, two selections write DATACHANNEL0, DATACHANNEL1 and
			// NUMDATACHANNELS "2".
			for (int i = 0; i < lbxDataChannels.SelectedItems.Count; i ++)
				CSYS.SetString("AETCLEVELINGEMDATA", "DATACHANNEL" + Convert.ToString(i), Convert.ToString(lbxDataChannels.SelectedItems[i])); 
			CSYS.SetString("AETCLEVELINGEMDATA", "NUMDATACHANNELS", Convert.ToString(lbxDataChannels.SelectedItems.Count)); 
			
			CSYS.SetString("AETCLEVELINGEMDATA", "LEVELINGMETHOD", cmbLevelingMethod.Text);
			CSYS.SetString("AETCLEVELINGEMDATA", "SMALLWINDOWSIZE", tbSmallWindowSize.Text);
			CSYS.SetString("AETCLEVELINGEMDATA", "LARGEWINDOWSIZE", tbLargeWindowSize.Text);
			CSYS.SetString("AETCLEVELINGEMDATA", "SMALLTIMEWINDOWSIZE", tbSmallTimeWindowSize.Text);
			CSYS.SetString("AETCLEVELINGEMDATA", "TIMEWINDOWSIZE", tbTimeWindowSize.Text);
			CSYS.SetString("AETCLEVELINGEMDATA", "TRIANGLESIZE", tbTriangleSize.Text);
			CSYS.SetString("AETCLEVELINGEMDATA", "BINSIZE", tbBinSize.Text);
		}

		/// <summary>
		/// These exact strings are compared in ValidateAllInput, so renaming them changes that
		/// behaviour.
		/// </summary>
		private void FillLinesToProcessComboBox()
		{
			cmbLinesToProcess.Items.Clear();
			cmbLinesToProcess.Items.Add("Selected lines");
			cmbLinesToProcess.Items.Add("All lines");
		}

		/// <summary>
		/// Lists every channel symbol in the database, sorted ascending without regard to case, as
		/// the time-channel choices; when the file is absent, the combo box is left empty.
		/// </summary>
		private void FillTimeChannelComboBox()
		{
			try
			{
				cmbTime.Items.Clear();
				if (File.Exists (sDatabase))
				{
					GetSiteDB (sDatabase);
					hLST = CLST.Create(4096);
					hSDB.SymbLST(hLST, (int)DB_SYMB_TYPE.CHAN);
					hLST.Sort ((int)LST_SORT_TYPE.ASCENDING, (int)LST_SORT_FLAGS.NOCASE);
					for (int i = 0; i < hLST.iSize (); i ++)
					{
						string sChannel = "";
						// Column 0 of each list item holds the channel name added to the combo
						// box.
						hLST.GtItem(0, i, ref sChannel);
						cmbTime.Items.Add (sChannel);
					}
					hLST.Dispose ();
					ReleaseSiteDB (sDatabase);
				}
			}
			catch (Exception xe)
			{
				// On failure, the list and database handles are disposed directly, and the error
				// is shown instead of being passed on.
				if (hLST != null)
					hLST.Dispose ();
				if (hSDB != null)
					hSDB.Dispose ();
				
				MessageBox.Show ("Error filling combo-box." + xe.Message, "AETCLEVELINGEMDATA", MessageBoxButtons.OK, MessageBoxIcon.Error);  // IGNORE WARNING
			}
		}

		/// <summary>
		/// Fills the data-channel list the same way as the time combo box; clearing the items also
		/// drops any current selection.
		/// </summary>
		private void FillDataChannelsListBox()
		{
			try
			{
				lbxDataChannels.Items.Clear();
				if (File.Exists (sDatabase))
				{
					GetSiteDB (sDatabase);
					hLST = CLST.Create(4096);
					hSDB.SymbLST(hLST, (int)DB_SYMB_TYPE.CHAN);
					hLST.Sort ((int)LST_SORT_TYPE.ASCENDING, (int)LST_SORT_FLAGS.NOCASE);
					for (int i = 0; i < hLST.iSize (); i ++)
					{
						string sChannel = "";
						hLST.GtItem(0, i, ref sChannel);
						lbxDataChannels.Items.Add (sChannel);
					}
					hLST.Dispose ();
					ReleaseSiteDB (sDatabase);
				}
			}
			catch (Exception xe)
			{
				if (hLST != null)
					hLST.Dispose ();
				if (hSDB != null)
					hSDB.Dispose ();
				
				MessageBox.Show ("Error filling list-box." + xe.Message, "AETCLEVELINGEMDATA", MessageBoxButtons.OK, MessageBoxIcon.Error);  // IGNORE WARNING
			}
		}

		/// <summary>
		/// These names are matched in isValidEntries, LevelingMethod_SelectedValueChanged and
		/// ValidateAllInput.
		/// </summary>
		private void FillLevelingMethodComboBox()
		{
			cmbLevelingMethod.Items.Clear();
			cmbLevelingMethod.Items.Add("Mean");
			cmbLevelingMethod.Items.Add("Minimum");
			cmbLevelingMethod.Items.Add("Mode");
		}

		/// <summary>
		/// Returns whether Double.TryParse accepts the text with the given styles in the current
		/// culture; the parsed value is discarded.
		/// </summary>
		private bool isNumeric (string sInput, NumberStyles NumberStyle)
		{
			double result;
			return Double.TryParse(sInput, NumberStyle, CultureInfo.CurrentCulture, out result);
		}

		/// <summary>
		/// Lets the user pick a database file, starting from the folder of the current sDatabase
		/// when it has one, and rejects missing or read-only files.
		/// </summary>
		private void btnDatabaseBrowse_Click(object sender, System.EventArgs e)
		{
			try
			{
				OpenFileDialog = new OpenFileDialog();
				OpenFileDialog.DefaultExt = "gdb";
				OpenFileDialog.CheckFileExists=false;
				OpenFileDialog.CheckPathExists=true;
				OpenFileDialog.ValidateNames=true;
				OpenFileDialog.Filter = "Ixritra Database (*.gdb)|*.gdb";
				OpenFileDialog.RestoreDirectory = true;

				string sFolderName;
				if (sDatabase.Length > 0)
				{
					OpenFileDialog.FileName = Path.GetFileName(sDatabase);
					OpenFileDialog.InitialDirectory = Path.GetDirectoryName(sDatabase);
					// When sDatabase has no folder part, the path from CSYS.IGetPath(0) is used,
					// or ".\" if that is empty.
					if (Path.GetDirectoryName(sDatabase) == null || OpenFileDialog.InitialDirectory.Length == 0)
					{
						sFolderName = "";
						CSYS.IGetPath(0, ref sFolderName);
						if (sFolderName.Length > 0)
							OpenFileDialog.InitialDirectory = sFolderName;
						else
							OpenFileDialog.InitialDirectory = @".\";
					}
				}

				DialogResult result = OpenFileDialog.ShowDialog ();
				if (DialogResult.OK == result)
				{
					// Updated selected database from here in case it was selected from the browse function link
					sDatabase = OpenFileDialog.FileName;
					
					// Check that database file exists
					if (CSYS.iFileExist(sDatabase) == 0)
					{
						// The Abort message is shown by this method's catch, prefixed with the
						// browse error text.
						CSYS.Abort ("Could not find chosen file.");
					}
					// Check that the database file is editable
					if ((File.GetAttributes(sDatabase) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					{
						CSYS.Abort ("The chosen database file is Read-Only - Please try again.");
					}
					// The same name in another folder leaves the text as it was: refill the channel lists here
					if (tbDatabase.Text.Equals(Path.GetFileName(OpenFileDialog.FileName).Trim()))
						tbDatabase_TextChanged (tbDatabase, EventArgs.Empty);
					// Only the file name goes into the text box; sDatabase already holds the full
					// path, and the handler keeps its folder when it combines the path.
					tbDatabase.Text = Path.GetFileName(OpenFileDialog.FileName).Trim();
				}
			}
			catch (Exception xe) 
			{
				MessageBox.Show ("Error browsing for Database file." + xe.Message, "AETCLEVELINGEMDATA", MessageBoxButtons.OK, MessageBoxIcon.Error);  // IGNORE WARNING
			}
		}

		/// <summary>
		/// Opens the help topic for this dialog and reports any failure in a message box.
		/// </summary>
		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			try
			{
				CSYS.DisplayHelp ("geocsusace_gxnet", "IXRITRA_GX_CS_DALNORIA_AETCLEVELINGEMDATA_RUN");
			}
			catch (Exception xe)
			{																								   
				MessageBox.Show("Error launching help topic for GXNAME (" + xe.Message + ")" , "AETCLEVELINGEMDATA", MessageBoxButtons.OK, MessageBoxIcon.Error);  // IGNORE WARNING
			}
		}

		/// <summary>
		/// Checks only that the required fields are non-empty; number parsing is left to
		/// ValidateAllInput. Mode also needs the triangle and bin sizes, and any other method text,
		/// such as an empty one, returns false.
		/// </summary>
		private bool isValidEntries()
		{
			if (cmbLevelingMethod.Text.Equals("Mode"))
			{
				if (tbDatabase.Text.Length > 0 
					&& cmbLinesToProcess.Text.Length > 0 
					&& cmbTime.Text.Length > 0 
					&& lbxDataChannels.SelectedItems.Count > 0 
					&& tbSmallWindowSize.Text.Length > 0 
					&& tbLargeWindowSize.Text.Length > 0 
					&& tbSmallTimeWindowSize.Text.Length > 0 
					&& tbTimeWindowSize.Text.Length > 0 
					&& tbTriangleSize.Text.Length > 0 
					&& tbBinSize.Text.Length > 0)
					return true;
			}
			else if (cmbLevelingMethod.Text.Equals("Mean") || cmbLevelingMethod.Text.Equals("Minimum"))
			{
				if (tbDatabase.Text.Length > 0 
					&& cmbLinesToProcess.Text.Length > 0 
					&& cmbTime.Text.Length > 0 
					&& lbxDataChannels.SelectedItems.Count > 0 
					&& tbSmallWindowSize.Text.Length > 0 
					&& tbLargeWindowSize.Text.Length > 0 
					&& tbSmallTimeWindowSize.Text.Length > 0 
					&& tbTimeWindowSize.Text.Length > 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Shared by the text boxes and combo boxes so OK tracks whether every required field has a
		/// value.
		/// </summary>
		private void Fields_TextChanged(object sender, System.EventArgs e)
		{
			if (isValidEntries ())
				btnOK.Enabled = true;
		   	else
				btnOK.Enabled = false;
		}

		/// <summary>
		/// Rebuilds the full path by keeping the folder of the previous sDatabase and replacing the
		/// file name. For example, "C:\data\a.gdb" with text "b.gdb" gives "C:\data\b.gdb"; with no
		/// previous path, the name is resolved against the current directory.
		/// </summary>
		private void tbDatabase_TextChanged(object sender, System.EventArgs e)
		{
			// The textbox entry only shows the database name not the full path, build
			if (sDatabase.Length > 0)
				sDatabase = Path.Combine(Path.GetDirectoryName(sDatabase), tbDatabase.Text);
			else
				sDatabase = Path.GetFullPath(tbDatabase.Text);

			// Update fields
			FillTimeChannelComboBox ();
			// Refilling clears the list selection, so the read-only summary of selected channels
			// is cleared to match.
			FillDataChannelsListBox ();
			tbDataChannels.Text = "";

			btnOK.Enabled = false;
			if (isValidEntries ())
				btnOK.Enabled = true;
		   	else
				btnOK.Enabled = false;
		}

		/// <summary>
		/// Shows the triangle and bin rows only for Mode and resizes the form to fit; the 48-pixel
		/// height difference matches the two 24-pixel rows at y 324 and 348.
		/// </summary>
		private void LevelingMethod_SelectedValueChanged(object sender, System.EventArgs e)
		{
			if (cmbLevelingMethod.Text.Equals("Mode"))
			{
				Height = 486;
				lbTriangleSize.Visible = true;
				tbTriangleSize.Visible = true;
				lbBinSize.Visible = true;
				tbBinSize.Visible = true;
			}
			else if (cmbLevelingMethod.Text.Equals("Mean") || cmbLevelingMethod.Text.Equals("Minimum"))
			{
				Height = 438;
				lbTriangleSize.Visible = false;
				tbTriangleSize.Visible = false;
				lbBinSize.Visible = false;
				tbBinSize.Visible = false;
			}

			if (isValidEntries ())
				btnOK.Enabled = true;
		   	else
				btnOK.Enabled = false;
		}

		/// <summary>
		/// Builds the summary text from the selected channels, opening the database to check each
		/// channel's array size.
		/// </summary>
		private void ListBox_SelectionChanged(object sender, System.EventArgs e)
		{
			// Fill the Data-Channels Textbox
			if (1 == CEDB.iLoaded(sDatabase))
			{
				hESDB = CEDB.Load(sDatabase);
				hSDB  = hESDB.Lock();
			}
			else
				hSDB = CDB.Open(sDatabase, "SUPER", "");
			
			string sChannels = "";
			for (int gi = 0; gi < lbxDataChannels.SelectedItems.Count; gi ++)
			{
				// Each selected name is looked up as a channel symbol before its array size is
				// read.
				int iChan = hSDB.FindSymb (Convert.ToString(lbxDataChannels.SelectedItems[gi]), (int)DB_SYMB_TYPE.CHAN);
				// A channel with more than one element replaces the summary with its name alone
				// and ends the loop. For example, scalar "A" then array "B" gives "B"; scalars "A"
				// and "B" give "A; B".
				if (hSDB.iGetChanArraySize (iChan) > 1)
				{
					sChannels = Convert.ToString(lbxDataChannels.SelectedItems[gi]);
					bVAChannelSelected = true;
					break;
				}
				else
				{
					if (gi != 0)
						sChannels += "; ";
					sChannels += lbxDataChannels.SelectedItems[gi];
					bVAChannelSelected = false;
				}
			}
			tbDataChannels.Text = sChannels;
			ReleaseSiteDB (sDatabase);

			if (isValidEntries ())
				btnOK.Enabled = true;
		   	else
				btnOK.Enabled = false;
		}

		/// <summary>
		/// If the editor already has the file loaded, its database is locked through hESDB;
		/// otherwise the file is opened directly. The caller must pair this with ReleaseSiteDB on
		/// the same name.
		/// </summary>
		private void GetSiteDB(string sDB)
		{
			if (1 == CEDB.iLoaded(sDB))
			{
				hESDB = CEDB.Load(sDB);
				hSDB  = hESDB.Lock();
			}
			else
				hSDB = CDB.Open(sDB, "SUPER", "");
		}

		/// <summary>
		/// Unlocks only when the file is loaded in the editor, repeating the test GetSiteDB made,
		/// and always disposes hSDB.
		/// </summary>
		private void ReleaseSiteDB(string sDB)
		{
			if (1 == CEDB.iLoaded(sDB))
			{
				hESDB.UnLock ();
			}
			hSDB.Dispose ();
		}
	}
}
