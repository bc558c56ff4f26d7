// geocsaetc_gxnet=IXRITRA_GX_CS_DALNORIA_AETCCLUSTERPARAMS_RUN
// Declare your namespace here
namespace Ixritra.GX.CS.dalnoria
{
	using System;
	using System.Windows.Forms;
	using GeoEngine.Core.GXNet;
	using System.IO;


	// Create a class derived from GXNETWindowForm
	public class dalnoriaClusterParams : Ixritra.DotNetTools.GXNETWindowsForm.GXNETWindowsForm
	{
		/// <summary>
		/// Wrapper around the integer handle that the alternate constructor receives from the host.
		/// Dispose releases it inside a lock and then sets it to null, so a second Dispose skips
		/// it.
		/// </summary>
		protected GeoEngine.Core.GXNet.CGXNETCore m_hGxNet;
		/// <summary>
		/// Site database handle. Several methods reopen it, and each disposes it again before
		/// returning, so it is not kept open between user events.
		/// </summary>
		protected CDB   m_hSDB;
		/// <summary>
		/// Target database handle. Only btnok_Click opens it, and that method disposes it on every
		/// exit path it reaches after the open.
		/// </summary>
		protected CDB   m_hTDB;
		/// <summary>
		/// The four window bounds are written only by GetSiteFileLatLong_Bins. When the site is
		/// split into bins, they are snapped outward to multiples of m_rWindow.
		/// </summary>
		protected double m_rX1;				//window x min
		protected double m_rXn;				//window x max
		protected double m_rY1;				//window y min
		protected double m_rYn;				//window y max
		/// <summary>
		/// Statistics object created by the alternate constructor. cbchannel_SelectedIndexChanged
		/// loads it with a histogram of the sensor channel, and the percentile handlers query it to
		/// turn a percentile into a sensor value.
		/// </summary>
		protected CST	 m_hST;				//Sybol stat
 

		//variables for quickening the calculation simulation
		protected string	m_strSiteGDB = "";			//internally used site GDB, without path
		protected string	m_strSiteDirectory = "";		//internally used site GDB path
		protected string	m_strSiteCombined = "";		//internally used combined site GDB name, 
		/// <summary>
		/// Filled from the database that is current in the desktop when the form is built.
		/// RefreshControls unloads it when it becomes the default site, and btnok_Click loads it
		/// again when clustering ends.
		/// </summary>
		protected string	m_strCurGDB = "";			//internally used current active GDB path + name
		protected string	m_strTargetGDB = "";			//internally used target GDB, without path
		/// <summary>
		/// Holds the path of a target database that was loaded and then unloaded by this form, so
		/// btnok_Click can load it back and select the new group.
		/// </summary>
		protected string	m_strCurTargetGDB = "";		//internally used target GDB, with path
		protected string	m_strTargetDirectory = "";	//internally used target GDB path
		protected string	m_strTargetCombined = "";	//internally used combined site GDB name, 
		protected string	m_strChannel = "";			//internally used sensor chan name
		protected string	m_strGroup = "";			//internally used target group name
		protected string	m_strIDChannel = "";		//internally used group ID chan name
		/// <summary>
		/// Holds 1 or 0. GetEnvVars falls back to 1 when no setting is stored, and btnok_Click
		/// reads it back from the radio button before clustering.
		/// </summary>
		protected int		m_iCreatePly = 1;			//internally used cluster group stored as polygon
		/// <summary>
		/// m_nX and m_nY stay 1 unless GetSiteFileLatLong_Bins finds enough site points to split
		/// the extent into several bins.
		/// </summary>
		protected int		m_nX = 1;				//number of bins in x direction
		protected int		m_nY = 1;				//number of bins in y direction
		protected string m_strWorkDirectory = "";	//working directory for saving file dialogue boxes

		protected string m_strDate = "";			//survey data in string
		/// <summary>
		/// rDUMMY and iDUMMY mark a value as unset. Settextval shows such a value as an empty box,
		/// and the validation code treats it as missing.
		/// </summary>
		protected double	m_rDate = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//survey data
		protected double	m_rInclination = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//geomagnetic inclination, positive below horizontal plane
		protected double	m_rDeclination = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//geomagnetic declination, postive towards east
		protected double	m_rTotalField = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//geomagnetic total field strength in nT
		protected double	m_rLongitude = GeoEngine.Core.GXNet.CSYS.rDUMMY;            //geographical longitude in degree, postive east
		protected double	m_rLatitude = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//geographical Latitude in degree, positive north
		protected double	m_rAltitude = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//survey altitude AGL in meter
		/// <summary>
		/// The three percentiles fall back to 50, 31 and 69 in RefreshControls when no stored value
		/// exists.
		/// </summary>
		protected double	m_rPercbk = GeoEngine.Core.GXNet.CSYS.rDUMMY;				//the peak threshold percentile in noise range
		protected double	m_rPercmin = GeoEngine.Core.GXNet.CSYS.rDUMMY;				//the minimum peak threshold percentile in noise range
		protected double	m_rPercmax = GeoEngine.Core.GXNet.CSYS.rDUMMY;				//the maximum peak threshold percentile in noise range
		protected double	m_rSensubk = GeoEngine.Core.GXNet.CSYS.rDUMMY;				//background value in sensor units
		protected double	m_rSensumin = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//minimum peak threshold value in sensor units
		protected double	m_rSensumax = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//maximum peak threshold value in sensor units
		protected double	m_rDipolestretch = GeoEngine.Core.GXNet.CSYS.rDUMMY;		//stretching factor of minimum component of inversion
		protected double	m_rAzimuthdeviatn = GeoEngine.Core.GXNet.CSYS.rDUMMY;		//maximum mismatched azimuth angle between indicter and receiver, in degree
		protected double	m_rSliceexpansion  = GeoEngine.Core.GXNet.CSYS.rDUMMY;	//slice expantion increment, in degree
		protected double	m_rFootprint = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//maximum inversion diameter
		protected double	m_rSearchrad = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//the search radius to find peaks for cluster clustering
		protected double	m_rAmpthreshold = GeoEngine.Core.GXNet.CSYS.rDUMMY;		//the minimum threshold for amplitude image
		protected double	m_rOverlap = GeoEngine.Core.GXNet.CSYS.rDUMMY;			//maximum overlap distance for co-cluster determination
		protected double	m_rWindow = GeoEngine.Core.GXNet.CSYS.rDUMMY;				//bin half window size in meter
		protected double	m_rMin = GeoEngine.Core.GXNet.CSYS.rDUMMY;				//minimum sensor value
		protected double	m_rMax = GeoEngine.Core.GXNet.CSYS.rDUMMY;				//maximum sensor value
		protected double	m_rRatio = GeoEngine.Core.GXNet.CSYS.rDUMMY;				//threshold to consider the solution representative
		protected int		m_iMinpoints = GeoEngine.Core.GXNet.CSYS.iDUMMY;				//minimum clustering peak points per bin
		protected int		m_iMaxpoints = GeoEngine.Core.GXNet.CSYS.iDUMMY;				//maximum clustering peak points per bin
		protected int		m_nSlices = GeoEngine.Core.GXNet.CSYS.iDUMMY;				//number of slices to consider temporarily aligned peaks
		/// <summary>
		/// Stays 1 until RefreshControls first finds the target database loaded in the desktop.
		/// Only that first path is captured into m_strCurTargetGDB.
		/// </summary>
		protected int        m_bFirst = 1;

		//end---variables for quickening the calculation simulation
		private System.Windows.Forms.TabPage tpclustering;
		private System.Windows.Forms.TextBox tbsitegdb;
		private System.Windows.Forms.Label sttsensorchan;
		private System.Windows.Forms.TextBox tbinclination;
		private System.Windows.Forms.Label stttotfield;
		private System.Windows.Forms.Label sttinclination;
		private System.Windows.Forms.Button btnIGRF;
		private System.Windows.Forms.TabControl tcclustering;
		private System.Windows.Forms.TabPage tpdatadefinition;
		private System.Windows.Forms.Label sttingdb;
		private System.Windows.Forms.GroupBox gbio;
		private System.Windows.Forms.RadioButton rbtcreatepolygons;
		private System.Windows.Forms.Button btntarfilebrowze;
		private System.Windows.Forms.TextBox tbtargetgdb;
		private System.Windows.Forms.GroupBox gbgeo;
		private System.Windows.Forms.TextBox tbdate;
		private System.Windows.Forms.TextBox tbaltitude;
		private System.Windows.Forms.TextBox tblatitude;
		private System.Windows.Forms.TextBox tblongitude;
		private System.Windows.Forms.Label sttdate;
		private System.Windows.Forms.Label sttaltitude;
		private System.Windows.Forms.Label sttlatitude;
		private System.Windows.Forms.Label sttlongitude;
		private System.Windows.Forms.Label sttdeclination;
		private System.Windows.Forms.Label sttougdb;
		private System.Windows.Forms.Button btnsitfilebrowse;
		private System.Windows.Forms.Label sttdipolestretch;
		private System.Windows.Forms.Label sttsearchrad;
		private System.Windows.Forms.Label sttfootprint;
		private System.Windows.Forms.Label sttoverlapdist;
		private System.Windows.Forms.TextBox tbsearchrad;
		private System.Windows.Forms.TextBox tbfootprint;
		private System.Windows.Forms.TextBox tboverlap;


		// buttons
		private System.Windows.Forms.Button btnok;
		private System.Windows.Forms.Button btncancel;
		private System.Windows.Forms.Button btnhelp;
		private System.Windows.Forms.Label sttgroup;
		private System.Windows.Forms.TextBox tbtotalfield;
		private System.Windows.Forms.TextBox tbdeclination;
		private System.Windows.Forms.TextBox tbampthreshold;
		private System.Windows.Forms.Label sttampthreshold;
		private System.Windows.Forms.GroupBox gbranges;
		private System.Windows.Forms.Label sttbackground;
		private System.Windows.Forms.Label sttnoiserange;
		private System.Windows.Forms.TextBox tbsensubk;
		private System.Windows.Forms.TextBox tbpercbk;
		private System.Windows.Forms.TextBox tbsensumax;
		private System.Windows.Forms.TextBox tbpercmax;
		private System.Windows.Forms.TextBox tbsensumin;
		private System.Windows.Forms.TextBox tbpercmin;
		private System.Windows.Forms.Label sttmin;
		private System.Windows.Forms.Label sttmax;
		private System.Windows.Forms.Label sttval;
		private System.Windows.Forms.Label sttpercnr;
		private System.Windows.Forms.Label sttpercbk;
		private System.Windows.Forms.Label sttsensoru;
		private System.Windows.Forms.OpenFileDialog openFileDialoggdb;
		private System.Windows.Forms.Label sttsensubk;
		private System.Windows.Forms.ComboBox cbchannel;
		private System.Windows.Forms.ComboBox cbgroup;
		private System.Windows.Forms.TextBox tbdipolestretch;
		private System.Windows.Forms.CheckBox ckbampthreshold;
		private System.Windows.Forms.TabPage tpadvancedparameters;
		private System.Windows.Forms.Label sttminpoints;
		private System.Windows.Forms.Label sttminratio;
		private System.Windows.Forms.GroupBox gbdipolegeometry;
		private System.Windows.Forms.TextBox tbminpoints;
		private System.Windows.Forms.TextBox tbratio;
		private System.Windows.Forms.TextBox tbazimuthdeviatn;
		private System.Windows.Forms.Label sttazimuthdeviatn;
		private System.Windows.Forms.TextBox tbnumslices;
		private System.Windows.Forms.Label sttnumslices;
		private System.Windows.Forms.ComboBox cbidchannel;
		private System.Windows.Forms.Label sttidchannel;
		private System.Windows.Forms.Label sttangleexpansion;
		private System.Windows.Forms.TextBox tbsliceexpansion;
		/// <summary>
		/// Designer container for components. Dispose releases it only when disposing is true.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Builds the controls only; no GX core or statistics object is created here. Handlers that
		/// call m_hST therefore rely on the alternate constructor having run.
		/// </summary>
		public dalnoriaClusterParams()		
		{   
			InitializeComponent();
		}

		//-----Alternate Constructor for creating a GX.NET, interacts
		//with GX API

		public dalnoriaClusterParams(int i) : this()
		{
			// The host passes its GX handle as an int, which is widened to IntPtr for the wrapper.
			m_hGxNet = new GeoEngine.Core.GXNet.CGXNETCore((IntPtr) i);

			//get the current gdb database
			Ixritra.Desktop.GXNet.CEDB h = null;
			string strGDB = "";
			// A Handle of 0 is taken to mean that no database is current, which leaves m_strCurGDB
			// empty.
			h = Ixritra.Desktop.GXNet.CEDB.CurrentIfExists();
			if (h.Handle != 0)
			{
				// The name is kept so RefreshControls can offer it as the default site database
				// and btnok_Click can reload it afterwards.
				h.IGetName(ref strGDB);
				strGDB.Trim();
				m_strCurGDB = strGDB;
			}
			//create a statistical object
			m_hST = GeoEngine.Core.GXNet.CST.Create();
		}
		
		/// <summary>
		/// m_hST is released first, then the GX core under a lock, and the designer components only
		/// on an explicit dispose. btnok_Click calls this at its end.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(m_hST != null) {m_hST.Dispose();}
			lock(this)
			{
				if(m_hGxNet != null)
					m_hGxNet.Dispose();
				m_hGxNet = null;
			}
			
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		

		/// <summary>
		/// Lays out three tabs (data definition, parameters, advanced) plus OK, Cancel and Help,
		/// and wires every change and leave handler. OK and Calculate IGRF start disabled. The
		/// designer default texts are mostly overwritten by RefreshControls; tboverlap is not, so
		/// its "2.0" stays unless the user edits it.
		/// </summary>
		private void InitializeComponent()
		{
            this.tcclustering = new System.Windows.Forms.TabControl();
            this.tpdatadefinition = new System.Windows.Forms.TabPage();
            this.gbio = new System.Windows.Forms.GroupBox();
            this.cbidchannel = new System.Windows.Forms.ComboBox();
            this.sttidchannel = new System.Windows.Forms.Label();
            this.cbgroup = new System.Windows.Forms.ComboBox();
            this.cbchannel = new System.Windows.Forms.ComboBox();
            this.sttougdb = new System.Windows.Forms.Label();
            this.sttingdb = new System.Windows.Forms.Label();
            this.sttgroup = new System.Windows.Forms.Label();
            this.tbtargetgdb = new System.Windows.Forms.TextBox();
            this.tbsitegdb = new System.Windows.Forms.TextBox();
            this.sttsensorchan = new System.Windows.Forms.Label();
            this.btnsitfilebrowse = new System.Windows.Forms.Button();
            this.btntarfilebrowze = new System.Windows.Forms.Button();
            this.rbtcreatepolygons = new System.Windows.Forms.RadioButton();
            this.gbgeo = new System.Windows.Forms.GroupBox();
            this.tbtotalfield = new System.Windows.Forms.TextBox();
            this.tbdeclination = new System.Windows.Forms.TextBox();
            this.tbdate = new System.Windows.Forms.TextBox();
            this.tbaltitude = new System.Windows.Forms.TextBox();
            this.tblatitude = new System.Windows.Forms.TextBox();
            this.tblongitude = new System.Windows.Forms.TextBox();
            this.sttdate = new System.Windows.Forms.Label();
            this.sttaltitude = new System.Windows.Forms.Label();
            this.sttlatitude = new System.Windows.Forms.Label();
            this.sttlongitude = new System.Windows.Forms.Label();
            this.tbinclination = new System.Windows.Forms.TextBox();
            this.stttotfield = new System.Windows.Forms.Label();
            this.sttdeclination = new System.Windows.Forms.Label();
            this.sttinclination = new System.Windows.Forms.Label();
            this.btnIGRF = new System.Windows.Forms.Button();
            this.tpclustering = new System.Windows.Forms.TabPage();
            this.ckbampthreshold = new System.Windows.Forms.CheckBox();
            this.gbranges = new System.Windows.Forms.GroupBox();
            this.sttsensubk = new System.Windows.Forms.Label();
            this.sttsensoru = new System.Windows.Forms.Label();
            this.sttpercbk = new System.Windows.Forms.Label();
            this.sttpercnr = new System.Windows.Forms.Label();
            this.sttval = new System.Windows.Forms.Label();
            this.sttmax = new System.Windows.Forms.Label();
            this.sttmin = new System.Windows.Forms.Label();
            this.sttbackground = new System.Windows.Forms.Label();
            this.sttnoiserange = new System.Windows.Forms.Label();
            this.tbsensubk = new System.Windows.Forms.TextBox();
            this.tbpercbk = new System.Windows.Forms.TextBox();
            this.tbsensumax = new System.Windows.Forms.TextBox();
            this.tbpercmax = new System.Windows.Forms.TextBox();
            this.tbsensumin = new System.Windows.Forms.TextBox();
            this.tbpercmin = new System.Windows.Forms.TextBox();
            this.tbampthreshold = new System.Windows.Forms.TextBox();
            this.sttampthreshold = new System.Windows.Forms.Label();
            this.tboverlap = new System.Windows.Forms.TextBox();
            this.tbfootprint = new System.Windows.Forms.TextBox();
            this.tbsearchrad = new System.Windows.Forms.TextBox();
            this.tbdipolestretch = new System.Windows.Forms.TextBox();
            this.sttoverlapdist = new System.Windows.Forms.Label();
            this.sttfootprint = new System.Windows.Forms.Label();
            this.sttdipolestretch = new System.Windows.Forms.Label();
            this.gbdipolegeometry = new System.Windows.Forms.GroupBox();
            this.sttsearchrad = new System.Windows.Forms.Label();
            this.tpadvancedparameters = new System.Windows.Forms.TabPage();
            this.tbsliceexpansion = new System.Windows.Forms.TextBox();
            this.sttangleexpansion = new System.Windows.Forms.Label();
            this.tbnumslices = new System.Windows.Forms.TextBox();
            this.sttnumslices = new System.Windows.Forms.Label();
            this.tbazimuthdeviatn = new System.Windows.Forms.TextBox();
            this.sttazimuthdeviatn = new System.Windows.Forms.Label();
            this.sttminratio = new System.Windows.Forms.Label();
            this.tbratio = new System.Windows.Forms.TextBox();
            this.sttminpoints = new System.Windows.Forms.Label();
            this.tbminpoints = new System.Windows.Forms.TextBox();
            this.btnok = new System.Windows.Forms.Button();
            this.btncancel = new System.Windows.Forms.Button();
            this.btnhelp = new System.Windows.Forms.Button();
            this.openFileDialoggdb = new System.Windows.Forms.OpenFileDialog();
            this.tcclustering.SuspendLayout();
            this.tpdatadefinition.SuspendLayout();
            this.gbio.SuspendLayout();
            this.gbgeo.SuspendLayout();
            this.tpclustering.SuspendLayout();
            this.gbranges.SuspendLayout();
            this.gbdipolegeometry.SuspendLayout();
            this.tpadvancedparameters.SuspendLayout();
            this.SuspendLayout();
            // 
            // tcclustering
            // 
            this.tcclustering.Controls.Add(this.tpdatadefinition);
            this.tcclustering.Controls.Add(this.tpclustering);
            this.tcclustering.Controls.Add(this.tpadvancedparameters);
            this.tcclustering.Location = new System.Drawing.Point(0, 0);
            this.tcclustering.Name = "tcclustering";
            this.tcclustering.SelectedIndex = 0;
            this.tcclustering.Size = new System.Drawing.Size(416, 392);
            this.tcclustering.TabIndex = 1;
            this.tcclustering.SelectedIndexChanged += new System.EventHandler(this.tcclustering_SelectedIndexChanged);
            // 
            // tpdatadefinition
            // 
            this.tpdatadefinition.Controls.Add(this.gbio);
            this.tpdatadefinition.Controls.Add(this.gbgeo);
            this.tpdatadefinition.Location = new System.Drawing.Point(4, 22);
            this.tpdatadefinition.Name = "tpdatadefinition";
            this.tpdatadefinition.Size = new System.Drawing.Size(408, 366);
            this.tpdatadefinition.TabIndex = 0;
            this.tpdatadefinition.Text = "Data definition";
            // 
            // gbio
            // 
            this.gbio.Controls.Add(this.cbidchannel);
            this.gbio.Controls.Add(this.sttidchannel);
            this.gbio.Controls.Add(this.cbgroup);
            this.gbio.Controls.Add(this.cbchannel);
            this.gbio.Controls.Add(this.sttougdb);
            this.gbio.Controls.Add(this.sttingdb);
            this.gbio.Controls.Add(this.sttgroup);
            this.gbio.Controls.Add(this.tbtargetgdb);
            this.gbio.Controls.Add(this.tbsitegdb);
            this.gbio.Controls.Add(this.sttsensorchan);
            this.gbio.Controls.Add(this.btnsitfilebrowse);
            this.gbio.Controls.Add(this.btntarfilebrowze);
            this.gbio.Controls.Add(this.rbtcreatepolygons);
            this.gbio.Location = new System.Drawing.Point(24, 17);
            this.gbio.Name = "gbio";
            this.gbio.Size = new System.Drawing.Size(368, 187);
            this.gbio.TabIndex = 54;
            this.gbio.TabStop = false;
            this.gbio.Text = "I/O";
            // 
            // cbidchannel
            // 
            this.cbidchannel.Location = new System.Drawing.Point(104, 152);
            this.cbidchannel.Name = "cbidchannel";
            this.cbidchannel.Size = new System.Drawing.Size(120, 21);
            this.cbidchannel.TabIndex = 57;
            this.cbidchannel.SelectedIndexChanged += new System.EventHandler(this.cbidchannel_SelectedIndexChanged);
            this.cbidchannel.TextChanged += new System.EventHandler(this.cbidchannel_TextChanged);
            // 
            // sttidchannel
            // 
            this.sttidchannel.Location = new System.Drawing.Point(8, 152);
            this.sttidchannel.Name = "sttidchannel";
            this.sttidchannel.Size = new System.Drawing.Size(80, 25);
            this.sttidchannel.TabIndex = 56;
            this.sttidchannel.Text = "ID channel";
            this.sttidchannel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cbgroup
            // 
            this.cbgroup.Location = new System.Drawing.Point(104, 120);
            this.cbgroup.Name = "cbgroup";
            this.cbgroup.Size = new System.Drawing.Size(121, 21);
            this.cbgroup.TabIndex = 55;
            this.cbgroup.SelectedIndexChanged += new System.EventHandler(this.cbgroup_SelectedIndexChanged);
            this.cbgroup.TextChanged += new System.EventHandler(this.cbgroup_TextChanged);
            // 
            // cbchannel
            // 
            this.cbchannel.Location = new System.Drawing.Point(104, 56);
            this.cbchannel.Name = "cbchannel";
            this.cbchannel.Size = new System.Drawing.Size(121, 21);
            this.cbchannel.TabIndex = 54;
            this.cbchannel.SelectedIndexChanged += new System.EventHandler(this.cbchannel_SelectedIndexChanged);
            // 
            // sttougdb
            // 
            this.sttougdb.Location = new System.Drawing.Point(8, 88);
            this.sttougdb.Name = "sttougdb";
            this.sttougdb.Size = new System.Drawing.Size(88, 25);
            this.sttougdb.TabIndex = 42;
            this.sttougdb.Text = "Target database";
            this.sttougdb.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttingdb
            // 
            this.sttingdb.Location = new System.Drawing.Point(16, 26);
            this.sttingdb.Name = "sttingdb";
            this.sttingdb.Size = new System.Drawing.Size(80, 21);
            this.sttingdb.TabIndex = 41;
            this.sttingdb.Text = "Site database";
            this.sttingdb.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttgroup
            // 
            this.sttgroup.Location = new System.Drawing.Point(56, 120);
            this.sttgroup.Name = "sttgroup";
            this.sttgroup.Size = new System.Drawing.Size(40, 25);
            this.sttgroup.TabIndex = 53;
            this.sttgroup.Text = "Group";
            this.sttgroup.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbtargetgdb
            // 
            this.tbtargetgdb.Location = new System.Drawing.Point(104, 88);
            this.tbtargetgdb.Name = "tbtargetgdb";
            this.tbtargetgdb.Size = new System.Drawing.Size(232, 21);
            this.tbtargetgdb.TabIndex = 46;
            this.tbtargetgdb.Leave += new System.EventHandler(this.tbtargetgdb_Leave);
            // 
            // tbsitegdb
            // 
            this.tbsitegdb.Location = new System.Drawing.Point(104, 26);
            this.tbsitegdb.MaxLength = 256;
            this.tbsitegdb.Name = "tbsitegdb";
            this.tbsitegdb.Size = new System.Drawing.Size(232, 21);
            this.tbsitegdb.TabIndex = 45;
            this.tbsitegdb.Leave += new System.EventHandler(this.tbsitegdb_Leave);
            this.tbsitegdb.TextChanged += new System.EventHandler(this.tbsitegdb_TextChanged);
            // 
            // sttsensorchan
            // 
            this.sttsensorchan.Location = new System.Drawing.Point(8, 56);
            this.sttsensorchan.Name = "sttsensorchan";
            this.sttsensorchan.Size = new System.Drawing.Size(88, 25);
            this.sttsensorchan.TabIndex = 44;
            this.sttsensorchan.Text = "Sensor channel";
            this.sttsensorchan.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnsitfilebrowse
            // 
            this.btnsitfilebrowse.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnsitfilebrowse.Location = new System.Drawing.Point(336, 26);
            this.btnsitfilebrowse.Name = "btnsitfilebrowse";
            this.btnsitfilebrowse.Size = new System.Drawing.Size(24, 22);
            this.btnsitfilebrowse.TabIndex = 52;
            this.btnsitfilebrowse.Text = "...";
            this.btnsitfilebrowse.Click += new System.EventHandler(this.btnsitfilebrowse_Click);
            // 
            // btntarfilebrowze
            // 
            this.btntarfilebrowze.Location = new System.Drawing.Point(336, 88);
            this.btntarfilebrowze.Name = "btntarfilebrowze";
            this.btntarfilebrowze.Size = new System.Drawing.Size(24, 22);
            this.btntarfilebrowze.TabIndex = 48;
            this.btntarfilebrowze.Text = "...";
            this.btntarfilebrowze.Click += new System.EventHandler(this.btntarfilebrowze_Click);
            // 
            // rbtcreatepolygons
            // 
            this.rbtcreatepolygons.Location = new System.Drawing.Point(240, 120);
            this.rbtcreatepolygons.Name = "rbtcreatepolygons";
            this.rbtcreatepolygons.Size = new System.Drawing.Size(112, 26);
            this.rbtcreatepolygons.TabIndex = 49;
            this.rbtcreatepolygons.Text = "Create polygons";
            this.rbtcreatepolygons.Click += new System.EventHandler(this.rbtcreatepolygons_Click);
            // 
            // gbgeo
            // 
            this.gbgeo.Controls.Add(this.tbtotalfield);
            this.gbgeo.Controls.Add(this.tbdeclination);
            this.gbgeo.Controls.Add(this.tbdate);
            this.gbgeo.Controls.Add(this.tbaltitude);
            this.gbgeo.Controls.Add(this.tblatitude);
            this.gbgeo.Controls.Add(this.tblongitude);
            this.gbgeo.Controls.Add(this.sttdate);
            this.gbgeo.Controls.Add(this.sttaltitude);
            this.gbgeo.Controls.Add(this.sttlatitude);
            this.gbgeo.Controls.Add(this.sttlongitude);
            this.gbgeo.Controls.Add(this.tbinclination);
            this.gbgeo.Controls.Add(this.stttotfield);
            this.gbgeo.Controls.Add(this.sttdeclination);
            this.gbgeo.Controls.Add(this.sttinclination);
            this.gbgeo.Controls.Add(this.btnIGRF);
            this.gbgeo.Location = new System.Drawing.Point(24, 216);
            this.gbgeo.Name = "gbgeo";
            this.gbgeo.Size = new System.Drawing.Size(368, 138);
            this.gbgeo.TabIndex = 43;
            this.gbgeo.TabStop = false;
            this.gbgeo.Text = "Geomagnetic / geographic parameters";
            // 
            // tbtotalfield
            // 
            this.tbtotalfield.Location = new System.Drawing.Point(80, 68);
            this.tbtotalfield.Name = "tbtotalfield";
            this.tbtotalfield.Size = new System.Drawing.Size(80, 21);
            this.tbtotalfield.TabIndex = 37;
            this.tbtotalfield.TextChanged += new System.EventHandler(this.tbtotalfield_TextChanged);
            // 
            // tbdeclination
            // 
            this.tbdeclination.Location = new System.Drawing.Point(80, 47);
            this.tbdeclination.Name = "tbdeclination";
            this.tbdeclination.Size = new System.Drawing.Size(80, 21);
            this.tbdeclination.TabIndex = 36;
            this.tbdeclination.TextChanged += new System.EventHandler(this.tbdeclination_TextChanged);
            // 
            // tbdate
            // 
            this.tbdate.Location = new System.Drawing.Point(260, 90);
            this.tbdate.Name = "tbdate";
            this.tbdate.Size = new System.Drawing.Size(80, 21);
            this.tbdate.TabIndex = 35;
            this.tbdate.TextChanged += new System.EventHandler(this.tbdate_TextChanged);
            this.tbdate.Leave += new System.EventHandler(this.tbdate_Leave);
            // 
            // tbaltitude
            // 
            this.tbaltitude.Location = new System.Drawing.Point(260, 69);
            this.tbaltitude.Name = "tbaltitude";
            this.tbaltitude.Size = new System.Drawing.Size(80, 21);
            this.tbaltitude.TabIndex = 34;
            this.tbaltitude.TextChanged += new System.EventHandler(this.tbaltitude_TextChanged);
            // 
            // tblatitude
            // 
            this.tblatitude.Location = new System.Drawing.Point(260, 47);
            this.tblatitude.Name = "tblatitude";
            this.tblatitude.Size = new System.Drawing.Size(80, 21);
            this.tblatitude.TabIndex = 33;
            this.tblatitude.TextChanged += new System.EventHandler(this.tblatitude_TextChanged);
            // 
            // tblongitude
            // 
            this.tblongitude.Location = new System.Drawing.Point(260, 26);
            this.tblongitude.Name = "tblongitude";
            this.tblongitude.Size = new System.Drawing.Size(80, 21);
            this.tblongitude.TabIndex = 32;
            this.tblongitude.TextChanged += new System.EventHandler(this.tblongitude_TextChanged);
            // 
            // sttdate
            // 
            this.sttdate.Location = new System.Drawing.Point(184, 86);
            this.sttdate.Name = "sttdate";
            this.sttdate.Size = new System.Drawing.Size(70, 25);
            this.sttdate.TabIndex = 31;
            this.sttdate.Text = "Survey date";
            this.sttdate.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttaltitude
            // 
            this.sttaltitude.Location = new System.Drawing.Point(200, 69);
            this.sttaltitude.Name = "sttaltitude";
            this.sttaltitude.Size = new System.Drawing.Size(50, 21);
            this.sttaltitude.TabIndex = 30;
            this.sttaltitude.Text = "Altitude";
            this.sttaltitude.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttlatitude
            // 
            this.sttlatitude.Location = new System.Drawing.Point(200, 48);
            this.sttlatitude.Name = "sttlatitude";
            this.sttlatitude.Size = new System.Drawing.Size(50, 20);
            this.sttlatitude.TabIndex = 29;
            this.sttlatitude.Text = "Latitude";
            this.sttlatitude.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttlongitude
            // 
            this.sttlongitude.Location = new System.Drawing.Point(192, 26);
            this.sttlongitude.Name = "sttlongitude";
            this.sttlongitude.Size = new System.Drawing.Size(60, 25);
            this.sttlongitude.TabIndex = 28;
            this.sttlongitude.Text = "Longitude";
            this.sttlongitude.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbinclination
            // 
            this.tbinclination.Location = new System.Drawing.Point(80, 26);
            this.tbinclination.Name = "tbinclination";
            this.tbinclination.Size = new System.Drawing.Size(80, 21);
            this.tbinclination.TabIndex = 3;
            this.tbinclination.TextChanged += new System.EventHandler(this.tbinclination_TextChanged);
            // 
            // stttotfield
            // 
            this.stttotfield.Location = new System.Drawing.Point(10, 65);
            this.stttotfield.Name = "stttotfield";
            this.stttotfield.Size = new System.Drawing.Size(60, 24);
            this.stttotfield.TabIndex = 2;
            this.stttotfield.Text = "Total field";
            this.stttotfield.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttdeclination
            // 
            this.sttdeclination.Location = new System.Drawing.Point(10, 43);
            this.sttdeclination.Name = "sttdeclination";
            this.sttdeclination.Size = new System.Drawing.Size(60, 25);
            this.sttdeclination.TabIndex = 1;
            this.sttdeclination.Text = "Declination";
            this.sttdeclination.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttinclination
            // 
            this.sttinclination.Location = new System.Drawing.Point(10, 22);
            this.sttinclination.Name = "sttinclination";
            this.sttinclination.Size = new System.Drawing.Size(60, 24);
            this.sttinclination.TabIndex = 0;
            this.sttinclination.Text = "Inclination";
            this.sttinclination.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // btnIGRF
            // 
            this.btnIGRF.Enabled = false;
            this.btnIGRF.Location = new System.Drawing.Point(72, 104);
            this.btnIGRF.Name = "btnIGRF";
            this.btnIGRF.Size = new System.Drawing.Size(90, 26);
            this.btnIGRF.TabIndex = 27;
            this.btnIGRF.Text = "Calculate IGRF";
            this.btnIGRF.Click += new System.EventHandler(this.btnIGRF_Click);
            // 
            // tpclustering
            // 
            this.tpclustering.Controls.Add(this.ckbampthreshold);
            this.tpclustering.Controls.Add(this.gbranges);
            this.tpclustering.Controls.Add(this.tbampthreshold);
            this.tpclustering.Controls.Add(this.sttampthreshold);
            this.tpclustering.Controls.Add(this.tboverlap);
            this.tpclustering.Controls.Add(this.tbfootprint);
            this.tpclustering.Controls.Add(this.tbsearchrad);
            this.tpclustering.Controls.Add(this.tbdipolestretch);
            this.tpclustering.Controls.Add(this.sttoverlapdist);
            this.tpclustering.Controls.Add(this.sttfootprint);
            this.tpclustering.Controls.Add(this.sttdipolestretch);
            this.tpclustering.Controls.Add(this.gbdipolegeometry);
            this.tpclustering.Location = new System.Drawing.Point(4, 22);
            this.tpclustering.Name = "tpclustering";
            this.tpclustering.Size = new System.Drawing.Size(408, 366);
            this.tpclustering.TabIndex = 1;
            this.tpclustering.Text = "Parameters definition";
            // 
            // ckbampthreshold
            // 
            this.ckbampthreshold.Location = new System.Drawing.Point(216, 256);
            this.ckbampthreshold.Name = "ckbampthreshold";
            this.ckbampthreshold.Size = new System.Drawing.Size(152, 24);
            this.ckbampthreshold.TabIndex = 52;
            this.ckbampthreshold.Text = "Fix amplitude threshold";
            // 
            // gbranges
            // 
            this.gbranges.Controls.Add(this.sttsensubk);
            this.gbranges.Controls.Add(this.sttsensoru);
            this.gbranges.Controls.Add(this.sttpercbk);
            this.gbranges.Controls.Add(this.sttpercnr);
            this.gbranges.Controls.Add(this.sttval);
            this.gbranges.Controls.Add(this.sttmax);
            this.gbranges.Controls.Add(this.sttmin);
            this.gbranges.Controls.Add(this.sttbackground);
            this.gbranges.Controls.Add(this.sttnoiserange);
            this.gbranges.Controls.Add(this.tbsensubk);
            this.gbranges.Controls.Add(this.tbpercbk);
            this.gbranges.Controls.Add(this.tbsensumax);
            this.gbranges.Controls.Add(this.tbpercmax);
            this.gbranges.Controls.Add(this.tbsensumin);
            this.gbranges.Controls.Add(this.tbpercmin);
            this.gbranges.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.gbranges.Location = new System.Drawing.Point(16, 17);
            this.gbranges.Name = "gbranges";
            this.gbranges.Size = new System.Drawing.Size(368, 108);
            this.gbranges.TabIndex = 51;
            this.gbranges.TabStop = false;
            this.gbranges.Text = "Ranges";
            // 
            // sttsensubk
            // 
            this.sttsensubk.BackColor = System.Drawing.SystemColors.Control;
            this.sttsensubk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttsensubk.Location = new System.Drawing.Point(224, 66);
            this.sttsensubk.Name = "sttsensubk";
            this.sttsensubk.Size = new System.Drawing.Size(68, 21);
            this.sttsensubk.TabIndex = 52;
            this.sttsensubk.Text = "Sensor units";
            this.sttsensubk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttsensoru
            // 
            this.sttsensoru.BackColor = System.Drawing.SystemColors.Control;
            this.sttsensoru.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttsensoru.Location = new System.Drawing.Point(20, 66);
            this.sttsensoru.Name = "sttsensoru";
            this.sttsensoru.Size = new System.Drawing.Size(68, 22);
            this.sttsensoru.TabIndex = 51;
            this.sttsensoru.Text = "Sensor units";
            this.sttsensoru.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttpercbk
            // 
            this.sttpercbk.BackColor = System.Drawing.SystemColors.Control;
            this.sttpercbk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttpercbk.Location = new System.Drawing.Point(224, 46);
            this.sttpercbk.Name = "sttpercbk";
            this.sttpercbk.Size = new System.Drawing.Size(68, 21);
            this.sttpercbk.TabIndex = 50;
            this.sttpercbk.Text = "Percentile";
            this.sttpercbk.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttpercnr
            // 
            this.sttpercnr.BackColor = System.Drawing.SystemColors.Control;
            this.sttpercnr.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttpercnr.Location = new System.Drawing.Point(20, 46);
            this.sttpercnr.Name = "sttpercnr";
            this.sttpercnr.Size = new System.Drawing.Size(68, 22);
            this.sttpercnr.TabIndex = 49;
            this.sttpercnr.Text = "Percentile";
            this.sttpercnr.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttval
            // 
            this.sttval.BackColor = System.Drawing.SystemColors.Control;
            this.sttval.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttval.Location = new System.Drawing.Point(292, 26);
            this.sttval.Name = "sttval";
            this.sttval.Size = new System.Drawing.Size(60, 21);
            this.sttval.TabIndex = 48;
            this.sttval.Text = "Value";
            this.sttval.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sttmax
            // 
            this.sttmax.BackColor = System.Drawing.SystemColors.Control;
            this.sttmax.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttmax.Location = new System.Drawing.Point(148, 26);
            this.sttmax.Name = "sttmax";
            this.sttmax.Size = new System.Drawing.Size(60, 21);
            this.sttmax.TabIndex = 47;
            this.sttmax.Text = "Max";
            this.sttmax.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sttmin
            // 
            this.sttmin.BackColor = System.Drawing.SystemColors.Control;
            this.sttmin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttmin.Location = new System.Drawing.Point(88, 26);
            this.sttmin.Name = "sttmin";
            this.sttmin.Size = new System.Drawing.Size(60, 21);
            this.sttmin.TabIndex = 46;
            this.sttmin.Text = "Min";
            this.sttmin.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // sttbackground
            // 
            this.sttbackground.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.sttbackground.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttbackground.Location = new System.Drawing.Point(224, 26);
            this.sttbackground.Name = "sttbackground";
            this.sttbackground.Size = new System.Drawing.Size(68, 22);
            this.sttbackground.TabIndex = 45;
            this.sttbackground.Text = "Background";
            this.sttbackground.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttnoiserange
            // 
            this.sttnoiserange.BackColor = System.Drawing.SystemColors.ActiveBorder;
            this.sttnoiserange.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.sttnoiserange.Location = new System.Drawing.Point(20, 26);
            this.sttnoiserange.Name = "sttnoiserange";
            this.sttnoiserange.Size = new System.Drawing.Size(68, 22);
            this.sttnoiserange.TabIndex = 44;
            this.sttnoiserange.Text = "Noise range";
            this.sttnoiserange.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbsensubk
            // 
            this.tbsensubk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbsensubk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbsensubk.Location = new System.Drawing.Point(292, 66);
            this.tbsensubk.Name = "tbsensubk";
            this.tbsensubk.Size = new System.Drawing.Size(60, 21);
            this.tbsensubk.TabIndex = 38;
            this.tbsensubk.TextChanged += new System.EventHandler(this.tbsensubk_TextChanged);
            // 
            // tbpercbk
            // 
            this.tbpercbk.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbpercbk.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbpercbk.Location = new System.Drawing.Point(292, 46);
            this.tbpercbk.Name = "tbpercbk";
            this.tbpercbk.Size = new System.Drawing.Size(60, 21);
            this.tbpercbk.TabIndex = 37;
            this.tbpercbk.TextChanged += new System.EventHandler(this.tbpercbk_TextChanged);
            // 
            // tbsensumax
            // 
            this.tbsensumax.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbsensumax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbsensumax.Location = new System.Drawing.Point(148, 66);
            this.tbsensumax.Name = "tbsensumax";
            this.tbsensumax.Size = new System.Drawing.Size(60, 21);
            this.tbsensumax.TabIndex = 32;
            this.tbsensumax.TextChanged += new System.EventHandler(this.tbsensumax_TextChanged);
            // 
            // tbpercmax
            // 
            this.tbpercmax.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbpercmax.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbpercmax.Location = new System.Drawing.Point(148, 46);
            this.tbpercmax.Name = "tbpercmax";
            this.tbpercmax.Size = new System.Drawing.Size(60, 21);
            this.tbpercmax.TabIndex = 31;
            this.tbpercmax.TextChanged += new System.EventHandler(this.tbpercmax_TextChanged);
            // 
            // tbsensumin
            // 
            this.tbsensumin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbsensumin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbsensumin.Location = new System.Drawing.Point(88, 66);
            this.tbsensumin.Name = "tbsensumin";
            this.tbsensumin.Size = new System.Drawing.Size(60, 21);
            this.tbsensumin.TabIndex = 30;
            this.tbsensumin.TextChanged += new System.EventHandler(this.tbsensumin_TextChanged);
            // 
            // tbpercmin
            // 
            this.tbpercmin.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbpercmin.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tbpercmin.Location = new System.Drawing.Point(88, 46);
            this.tbpercmin.Name = "tbpercmin";
            this.tbpercmin.Size = new System.Drawing.Size(60, 21);
            this.tbpercmin.TabIndex = 29;
            this.tbpercmin.TextChanged += new System.EventHandler(this.tbpercmin_TextChanged);
            // 
            // tbampthreshold
            // 
            this.tbampthreshold.Location = new System.Drawing.Point(112, 256);
            this.tbampthreshold.Name = "tbampthreshold";
            this.tbampthreshold.Size = new System.Drawing.Size(80, 21);
            this.tbampthreshold.TabIndex = 50;
            this.tbampthreshold.TextChanged += new System.EventHandler(this.tbampthreshold_TextChanged);
            // 
            // sttampthreshold
            // 
            this.sttampthreshold.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.sttampthreshold.Location = new System.Drawing.Point(32, 256);
            this.sttampthreshold.Name = "sttampthreshold";
            this.sttampthreshold.Size = new System.Drawing.Size(72, 32);
            this.sttampthreshold.TabIndex = 49;
            this.sttampthreshold.Text = "Amplitude threshold";
            this.sttampthreshold.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tboverlap
            // 
            this.tboverlap.Location = new System.Drawing.Point(288, 216);
            this.tboverlap.Name = "tboverlap";
            this.tboverlap.Size = new System.Drawing.Size(80, 21);
            this.tboverlap.TabIndex = 48;
            this.tboverlap.Text = "2.0";
            this.tboverlap.TextChanged += new System.EventHandler(this.tboverlap_TextChanged);
            // 
            // tbfootprint
            // 
            this.tbfootprint.Location = new System.Drawing.Point(288, 176);
            this.tbfootprint.Name = "tbfootprint";
            this.tbfootprint.Size = new System.Drawing.Size(80, 21);
            this.tbfootprint.TabIndex = 47;
            this.tbfootprint.Text = "7.5";
            this.tbfootprint.TextChanged += new System.EventHandler(this.tbfootprint_TextChanged);
            // 
            // tbsearchrad
            // 
            this.tbsearchrad.Location = new System.Drawing.Point(112, 216);
            this.tbsearchrad.Name = "tbsearchrad";
            this.tbsearchrad.Size = new System.Drawing.Size(80, 21);
            this.tbsearchrad.TabIndex = 46;
            this.tbsearchrad.Text = "2.0";
            this.tbsearchrad.TextChanged += new System.EventHandler(this.tbsearchrad_TextChanged);
            // 
            // tbdipolestretch
            // 
            this.tbdipolestretch.Location = new System.Drawing.Point(112, 176);
            this.tbdipolestretch.Name = "tbdipolestretch";
            this.tbdipolestretch.Size = new System.Drawing.Size(80, 21);
            this.tbdipolestretch.TabIndex = 44;
            this.tbdipolestretch.TextChanged += new System.EventHandler(this.tbdipolestretch_TextChanged);
            // 
            // sttoverlapdist
            // 
            this.sttoverlapdist.Location = new System.Drawing.Point(184, 216);
            this.sttoverlapdist.Name = "sttoverlapdist";
            this.sttoverlapdist.Size = new System.Drawing.Size(96, 25);
            this.sttoverlapdist.TabIndex = 4;
            this.sttoverlapdist.Text = "Overlap distance";
            this.sttoverlapdist.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttfootprint
            // 
            this.sttfootprint.Location = new System.Drawing.Point(192, 176);
            this.sttfootprint.Name = "sttfootprint";
            this.sttfootprint.Size = new System.Drawing.Size(88, 24);
            this.sttfootprint.TabIndex = 3;
            this.sttfootprint.Text = "Footprint radius";
            this.sttfootprint.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttdipolestretch
            // 
            this.sttdipolestretch.Location = new System.Drawing.Point(24, 176);
            this.sttdipolestretch.Name = "sttdipolestretch";
            this.sttdipolestretch.Size = new System.Drawing.Size(80, 24);
            this.sttdipolestretch.TabIndex = 0;
            this.sttdipolestretch.Text = "Dipole stretch";
            this.sttdipolestretch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // gbdipolegeometry
            // 
            this.gbdipolegeometry.Controls.Add(this.sttsearchrad);
            this.gbdipolegeometry.Location = new System.Drawing.Point(16, 144);
            this.gbdipolegeometry.Name = "gbdipolegeometry";
            this.gbdipolegeometry.Size = new System.Drawing.Size(368, 160);
            this.gbdipolegeometry.TabIndex = 53;
            this.gbdipolegeometry.TabStop = false;
            this.gbdipolegeometry.Text = "Dipole geometry";
            // 
            // sttsearchrad
            // 
            this.sttsearchrad.Location = new System.Drawing.Point(8, 64);
            this.sttsearchrad.Name = "sttsearchrad";
            this.sttsearchrad.Size = new System.Drawing.Size(80, 35);
            this.sttsearchrad.TabIndex = 2;
            this.sttsearchrad.Text = "Search radius for peaks";
            this.sttsearchrad.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tpadvancedparameters
            // 
            this.tpadvancedparameters.Controls.Add(this.tbsliceexpansion);
            this.tpadvancedparameters.Controls.Add(this.sttangleexpansion);
            this.tpadvancedparameters.Controls.Add(this.tbnumslices);
            this.tpadvancedparameters.Controls.Add(this.sttnumslices);
            this.tpadvancedparameters.Controls.Add(this.tbazimuthdeviatn);
            this.tpadvancedparameters.Controls.Add(this.sttazimuthdeviatn);
            this.tpadvancedparameters.Controls.Add(this.sttminratio);
            this.tpadvancedparameters.Controls.Add(this.tbratio);
            this.tpadvancedparameters.Controls.Add(this.sttminpoints);
            this.tpadvancedparameters.Controls.Add(this.tbminpoints);
            this.tpadvancedparameters.Location = new System.Drawing.Point(4, 22);
            this.tpadvancedparameters.Name = "tpadvancedparameters";
            this.tpadvancedparameters.Size = new System.Drawing.Size(408, 366);
            this.tpadvancedparameters.TabIndex = 2;
            this.tpadvancedparameters.Text = "Advanced parameters";
            // 
            // tbsliceexpansion
            // 
            this.tbsliceexpansion.Location = new System.Drawing.Point(160, 128);
            this.tbsliceexpansion.Name = "tbsliceexpansion";
            this.tbsliceexpansion.Size = new System.Drawing.Size(88, 21);
            this.tbsliceexpansion.TabIndex = 58;
            this.tbsliceexpansion.Text = "25.0";
            this.tbsliceexpansion.TextChanged += new System.EventHandler(this.tbsliceexpansion_TextChanged);
            // 
            // sttangleexpansion
            // 
            this.sttangleexpansion.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.sttangleexpansion.Location = new System.Drawing.Point(40, 128);
            this.sttangleexpansion.Name = "sttangleexpansion";
            this.sttangleexpansion.Size = new System.Drawing.Size(112, 25);
            this.sttangleexpansion.TabIndex = 57;
            this.sttangleexpansion.Text = "Slice angle expansion";
            this.sttangleexpansion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbnumslices
            // 
            this.tbnumslices.Location = new System.Drawing.Point(160, 160);
            this.tbnumslices.Name = "tbnumslices";
            this.tbnumslices.Size = new System.Drawing.Size(88, 21);
            this.tbnumslices.TabIndex = 56;
            this.tbnumslices.Text = "24";
            this.tbnumslices.TextChanged += new System.EventHandler(this.tbnumslices_TextChanged);
            // 
            // sttnumslices
            // 
            this.sttnumslices.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.sttnumslices.Location = new System.Drawing.Point(56, 160);
            this.sttnumslices.Name = "sttnumslices";
            this.sttnumslices.Size = new System.Drawing.Size(96, 25);
            this.sttnumslices.TabIndex = 55;
            this.sttnumslices.Text = "Number of slices";
            this.sttnumslices.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbazimuthdeviatn
            // 
            this.tbazimuthdeviatn.Location = new System.Drawing.Point(160, 96);
            this.tbazimuthdeviatn.Name = "tbazimuthdeviatn";
            this.tbazimuthdeviatn.Size = new System.Drawing.Size(88, 21);
            this.tbazimuthdeviatn.TabIndex = 54;
            this.tbazimuthdeviatn.Text = "55.0";
            this.tbazimuthdeviatn.TextChanged += new System.EventHandler(this.tbazimuthdeviatn_TextChanged);
            // 
            // sttazimuthdeviatn
            // 
            this.sttazimuthdeviatn.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.sttazimuthdeviatn.Location = new System.Drawing.Point(56, 96);
            this.sttazimuthdeviatn.Name = "sttazimuthdeviatn";
            this.sttazimuthdeviatn.Size = new System.Drawing.Size(96, 25);
            this.sttazimuthdeviatn.TabIndex = 53;
            this.sttazimuthdeviatn.Text = "Azimuth deviation ";
            this.sttazimuthdeviatn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // sttminratio
            // 
            this.sttminratio.Location = new System.Drawing.Point(32, 64);
            this.sttminratio.Name = "sttminratio";
            this.sttminratio.Size = new System.Drawing.Size(112, 24);
            this.sttminratio.TabIndex = 52;
            this.sttminratio.Text = "Ratio threshold";
            this.sttminratio.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbratio
            // 
            this.tbratio.Location = new System.Drawing.Point(160, 64);
            this.tbratio.Name = "tbratio";
            this.tbratio.Size = new System.Drawing.Size(88, 21);
            this.tbratio.TabIndex = 51;
            this.tbratio.Text = "0.1";
            this.tbratio.TextChanged += new System.EventHandler(this.tbratio_TextChanged);
            // 
            // sttminpoints
            // 
            this.sttminpoints.Location = new System.Drawing.Point(32, 32);
            this.sttminpoints.Name = "sttminpoints";
            this.sttminpoints.Size = new System.Drawing.Size(112, 24);
            this.sttminpoints.TabIndex = 46;
            this.sttminpoints.Text = "Min Points in window";
            this.sttminpoints.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbminpoints
            // 
            this.tbminpoints.Location = new System.Drawing.Point(160, 32);
            this.tbminpoints.Name = "tbminpoints";
            this.tbminpoints.Size = new System.Drawing.Size(88, 21);
            this.tbminpoints.TabIndex = 45;
            this.tbminpoints.Text = "10";
            this.tbminpoints.TextChanged += new System.EventHandler(this.tbminpoints_TextChanged);
            // 
            // btnok
            // 
            this.btnok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnok.Enabled = false;
            this.btnok.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnok.Location = new System.Drawing.Point(208, 400);
            this.btnok.Name = "btnok";
            this.btnok.Size = new System.Drawing.Size(56, 24);
            this.btnok.TabIndex = 39;
            this.btnok.Text = "&OK";
            this.btnok.Click += new System.EventHandler(this.btnok_Click);
            // 
            // btncancel
            // 
            this.btncancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btncancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btncancel.Location = new System.Drawing.Point(280, 400);
            this.btncancel.Name = "btncancel";
            this.btncancel.Size = new System.Drawing.Size(56, 24);
            this.btncancel.TabIndex = 40;
            this.btncancel.Text = "&Cancel";
            // 
            // btnhelp
            // 
            this.btnhelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnhelp.Location = new System.Drawing.Point(352, 400);
            this.btnhelp.Name = "btnhelp";
            this.btnhelp.Size = new System.Drawing.Size(56, 24);
            this.btnhelp.TabIndex = 53;
            this.btnhelp.Text = "&Help";
            this.btnhelp.Click += new System.EventHandler(this.btnhelp_Click);
            // 
            // dalnoriaClusterParams
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(424, 440);
            this.Controls.Add(this.btncancel);
            this.Controls.Add(this.btnok);
            this.Controls.Add(this.tcclustering);
            this.Controls.Add(this.btnhelp);
            this.Name = "dalnoriaClusterParams";
            this.Text = "Auto Pick";
            this.tcclustering.ResumeLayout(false);
            this.tpdatadefinition.ResumeLayout(false);
            this.gbio.ResumeLayout(false);
            this.gbio.PerformLayout();
            this.gbgeo.ResumeLayout(false);
            this.gbgeo.PerformLayout();
            this.tpclustering.ResumeLayout(false);
            this.tpclustering.PerformLayout();
            this.gbranges.ResumeLayout(false);
            this.gbranges.PerformLayout();
            this.gbdipolegeometry.ResumeLayout(false);
            this.tpadvancedparameters.ResumeLayout(false);
            this.tpadvancedparameters.PerformLayout();
            this.ResumeLayout(false);

		}//end InitializeComponent

        #region Returned Values of the Dialogue
		/// <summary>
		/// Entry point called by the host through CGXAttribute. It branches on whether the session
		/// is interactive.
		/// </summary>
		[CGXAttribute("")]
		public void Run()
		{
			//don't run this via ixritra.exe
			if(CSYS.iInteractive() == 1)
			{
				// Interactive path: stored settings are loaded first, then written into the
				// controls, and only then is the modal dialog shown. The settings are saved again
				// if ShowDialog reports OK.
				try
				{
					//get the environment variables
					GetEnvVars();
					//Refresh the controls
					RefreshControls();
					//display the GXNET version of the form as a modal form

					if(ShowDialog()==DialogResult.OK)
					{
						SetEnvVars();
					}
				}
				catch(Exception e) //deal with exceptions from dialog
				{
					// Any exception raised while loading settings, filling controls or running the
					// dialog ends up here and is shown with its message.
					MessageBox.Show("Failed to initialize GX.NET dialog ("+e.Message+")");
				}
			}
			else //run this via ixritra.exe
			{
				try
				{
					// Non-interactive path: no form is shown, and any exception from Execute is
					// discarded by the empty catch.
					Execute();
				}
				catch{}
			}
			//end run
		}
        #endregion

		//gets the contents of the dll environment
		//variables and assigns them to member variables
		void GetEnvVars()
		{
			// Every setting lives under the AETCCLUSTERPARAMS group. A stored site path whose file
			// no longer exists is cleared both in memory and in the store, so it is not offered
			// again.
			GeoEngine.Core.GXNet.CSYS.GtString("AETCCLUSTERPARAMS","SITEGDB",ref m_strSiteCombined);
			if(m_strSiteCombined.Length > 0)
			{
				if(CSYS.iFileExist(m_strSiteCombined)==0)
				{
					m_strSiteCombined = "";
					GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SITEGDB",m_strSiteCombined);
					m_strSiteDirectory = "";
					m_strSiteGDB = "";
				}
				else
				{
					
					// An existing site path is made absolute and then split, so directory and file
					// name can be recombined later with Path.Combine.
					GeoEngine.Core.GXNet.CSYS.IAbsoluteFileName(m_strSiteCombined,ref m_strSiteCombined);
					m_strSiteDirectory = Path.GetDirectoryName(m_strSiteCombined);
					m_strSiteGDB = Path.GetFileName(m_strSiteCombined);
				}
			}
			GeoEngine.Core.GXNet.CSYS.GtString("AETCCLUSTERPARAMS","SENSRCH",ref m_strChannel);
			GeoEngine.Core.GXNet.CSYS.GtString("AETCCLUSTERPARAMS","TRGTGDB",ref m_strTargetCombined);
			if(m_strTargetCombined.Length > 0)
			{
				// The target path is not checked for existence here, because RefreshControls
				// creates a missing target database.
				GeoEngine.Core.GXNet.CSYS.IAbsoluteFileName(m_strTargetCombined,ref m_strTargetCombined);
				m_strTargetDirectory = Path.GetDirectoryName(m_strTargetCombined);
				m_strTargetGDB = Path.GetFileName(m_strTargetCombined);
			}
			GeoEngine.Core.GXNet.CSYS.GtString("AETCCLUSTERPARAMS","GROUP",ref m_strGroup);
			GeoEngine.Core.GXNet.CSYS.GtString("AETCCLUSTERPARAMS","IDCHANNEL",ref m_strIDChannel);
			m_iCreatePly = GeoEngine.Core.GXNet.CSYS.iGetInt("AETCCLUSTERPARAMS","CREATEPLY");
			// iDUMMY from iGetInt means nothing is stored, so polygon creation defaults to on.
			if(m_iCreatePly == GeoEngine.Core.GXNet.CSYS.iDUMMY) {m_iCreatePly=1;}
			// Fills the working directory that filebrowse uses as its fallback starting folder.
			CSYS.IGetPath(0,ref m_strWorkDirectory);
			m_rInclination = CSYS.rGetReal("AETCCLUSTERPARAMS","INCLINATION");
			m_rDeclination = CSYS.rGetReal("AETCCLUSTERPARAMS","DECLINATION");
			m_rTotalField = CSYS.rGetReal("AETCCLUSTERPARAMS","TOTALFIELD");
			m_rLongitude = CSYS.rGetReal("AETCCLUSTERPARAMS","LONGITUDE");
			m_rLatitude = CSYS.rGetReal("AETCCLUSTERPARAMS","LATITUDE");
			m_rAltitude = CSYS.rGetReal("AETCCLUSTERPARAMS","ALTITUDE");
			CSYS.GtString("AETCCLUSTERPARAMS","DATE",ref m_strDate);
			// Percentile and sensor values are read as reals although SetEnvVars stores them as
			// box text. RefreshControls later writes the percentile boxes, and their handlers
			// recompute the sensor values from m_hST.
			m_rPercbk = CSYS.rGetReal("AETCCLUSTERPARAMS","PERCBK");
			m_rPercmin = CSYS.rGetReal("AETCCLUSTERPARAMS","PERCMIN");
			m_rPercmax = CSYS.rGetReal("AETCCLUSTERPARAMS","PERCMAX");
			m_rSensubk = CSYS.rGetReal("AETCCLUSTERPARAMS","SENSUBK");
			m_rSensumin = CSYS.rGetReal("AETCCLUSTERPARAMS","SENSUMIN");
			m_rSensumax = CSYS.rGetReal("AETCCLUSTERPARAMS","SENSUMAX");
			m_rDipolestretch = CSYS.rGetReal("AETCCLUSTERPARAMS","DIPOLESTRETCH");
			m_rAzimuthdeviatn = CSYS.rGetReal("AETCCLUSTERPARAMS","AZIMUTHDEVIATN");
			m_rSliceexpansion = CSYS.rGetReal("AETCCLUSTERPARAMS","SLICEEXPANSION");
			m_rRatio = CSYS.rGetReal("AETCCLUSTERPARAMS","RATIO");
			m_iMinpoints = CSYS.iGetInt("AETCCLUSTERPARAMS","MNPOINTS");
			m_nSlices = CSYS.iGetInt("AETCCLUSTERPARAMS","SLICES");
			m_rFootprint = CSYS.rGetReal("AETCCLUSTERPARAMS","FOOTPRINT");
			m_rSearchrad = CSYS.rGetReal("AETCCLUSTERPARAMS","SEARCHRAD");
			//set default values
			if(m_rDipolestretch == CSYS.rDUMMY) {m_rDipolestretch = 3;}
			// These defaults apply only when nothing is stored. They then replace the designer
			// texts through Settextval in RefreshControls; for example, the footprint becomes 5
			// and the search radius 3.
			if(m_rAzimuthdeviatn == CSYS.rDUMMY) {m_rAzimuthdeviatn = 55;}
			if(m_rSliceexpansion == CSYS.rDUMMY) {m_rSliceexpansion = 25;}
			if(m_rFootprint == CSYS.rDUMMY) {m_rFootprint = 5;}
			if(m_rSearchrad == CSYS.rDUMMY) {m_rSearchrad = 3;}
			if(m_rRatio == CSYS.rDUMMY) {m_rRatio = 0.1;}
			// m_iMaxpoints is never read from the store, so after this method it is always 16000
			// whenever it still holds its initial iDUMMY.
			if(m_iMaxpoints ==  CSYS.iDUMMY) {m_iMaxpoints = 16000;}
			if(m_iMinpoints ==  CSYS.iDUMMY) {m_iMinpoints = 10;}
			if(m_nSlices ==  CSYS.iDUMMY) {m_nSlices = 24;}
		}

		//set the dll enviromenent variables to membber variables
		void SetEnvVars()
		{
			// Path, channel, group and geomagnetic values are saved from the member fields.
			// Overlap and amplitude threshold are not saved at all.
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SITEGDB",m_strSiteCombined);
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SENSRCH",m_strChannel);
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","TRGTGDB",m_strTargetCombined);
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","GROUP",m_strGroup);
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","IDCHANNEL",m_strIDChannel);
			GeoEngine.Core.GXNet.CSYS.SetInt("AETCCLUSTERPARAMS","CREATEPLY",m_iCreatePly);
			GeoEngine.Core.GXNet.CSYS.SetReal("AETCCLUSTERPARAMS","INCLINATION",m_rInclination);
			GeoEngine.Core.GXNet.CSYS.SetReal("AETCCLUSTERPARAMS","DECLINATION",m_rDeclination);
			GeoEngine.Core.GXNet.CSYS.SetReal("AETCCLUSTERPARAMS","TOTALFIELD",m_rTotalField);
			GeoEngine.Core.GXNet.CSYS.SetReal("AETCCLUSTERPARAMS","LONGITUDE",m_rLongitude);
			GeoEngine.Core.GXNet.CSYS.SetReal("AETCCLUSTERPARAMS","LATITUDE",m_rLatitude);
			GeoEngine.Core.GXNet.CSYS.SetReal("AETCCLUSTERPARAMS","ALTITUDE",m_rAltitude);
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","DATE",m_strDate);
			// These parameters are saved as the trimmed text of their boxes rather than from the
			// member fields, so an empty box stores an empty string.
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","PERCBK",tbpercbk.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","PERCMIN",tbpercmin.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","PERCMAX",tbpercmax.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SENSUBK",tbsensubk.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SENSUMIN",tbsensumin.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SENSUMAX",tbsensumax.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","DIPOLESTRETCH",tbdipolestretch.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","AZIMUTHDEVIATN",tbazimuthdeviatn.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SLICEEXPANSION",tbsliceexpansion.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","FOOTPRINT",tbfootprint.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SEARCHRAD",tbsearchrad.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","RATIO",tbratio.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","MNPOINTS",tbminpoints.Text.Trim());
			GeoEngine.Core.GXNet.CSYS.SetString("AETCCLUSTERPARAMS","SLICES",tbnumslices.Text.Trim());
			
		}

		


/*--------needed functions-----------*/
		//Function to get the integer value fromn passed text box
		void GetTextVal(TextBox text,ref int iVal)
		{
			// An empty box leaves iVal unchanged. Unparsable text sets iVal to iDUMMY, clears the
			// box and shows a message; clearing raises the box's TextChanged again with empty
			// text, which changes nothing.
			if(text.Text.Trim().Length > 0)
			{
				//get the value from text box
				iVal = CSTR.iScanI(text.Text);
				if(iVal == GeoEngine.Core.GXNet.CSYS.iDUMMY)
				{
					text.Text = "";
					MessageBox.Show("Please enter a numeric value in the entry "+text.Name);
				}
			}
		}//end gettextval

		//Function to get the double value from passed text box
		void GetTextVal(TextBox text, ref double rVal)
		{
			// The trimmed text is written back to the box. When that changes the text, the box's
			// TextChanged handler runs again on the trimmed string.
			text.Text = text.Text.Trim();
			if(text.Text.Trim().Length == 1)
			{
				// A lone sign returns without parsing and leaves rVal untouched, so typing a
				// negative number does not trigger the error message on its first character.
				if(text.Text == "-" || text.Text == "+") return;
			}
			if(text.Text.Trim().Length > 0)
			{
				//get value from textbox
				rVal = CSTR.rScanR(text.Text);
				// On a parse failure rVal keeps the rDUMMY returned by rScanR and the box is
				// emptied. Callers such as EnableOKButton then count the entry as missing.
				if(rVal == GeoEngine.Core.GXNet.CSYS.rDUMMY)
				{
					text.Text = "";
					MessageBox.Show("Please enter a numeric value in the entry "+text.Name);
				}
			}
		}//end gettextval


		//Function to get the date value from passed text box
		void GetDateVal(TextBox text, ref double rVal)
		{
			// m_strDate takes the raw text whether or not it parses. Parsing always reads tbdate;
			// the only caller passes tbdate.
			if(text.Text.Trim().Length > 0)
			{
				m_strDate = tbdate.Text ;
				// get value from textbox
				rVal = CSTR.rScanDate(tbdate.Text,2);
				if(rVal == GeoEngine.Core.GXNet.CSYS.rDUMMY)
				{
					text.Text = "";
					MessageBox.Show("Please enter a date (DD/MM/YYY) in the entry "+text.Name);
				}
			}
		}//end gettextval

		//Function to set a text box to the passed integer
		void Settextval(TextBox text, int iVal)
		{
			// iDUMMY becomes an empty box. Writing Text raises the box's TextChanged handler,
			// which parses the value straight back into its member field.
			string strCVal = "";
			if(iVal != GeoEngine.Core.GXNet.CSYS.iDUMMY)
			{
				CSTR.IFormatI(iVal,ref strCVal,10);
				text.Text = strCVal;
			}
			else
			{
				text.Text = "";
			}
		}//end settextval

		//Function to set a text box to the passed double
		void Settextval(TextBox text, double rVal)
		{
			string strCVal = "";
			// The same round trip applies to doubles: an unset value shows as empty, and any other
			// value is formatted by CSTR and then parsed back by the box's handler.
			if(rVal != GeoEngine.Core.GXNet.CSYS.rDUMMY)
			{
				CSTR.IFormatReal(rVal,ref strCVal,0,10,2);
				text.Text = strCVal;
			}
			else
			{
				text.Text = "";
			}
		}//end settextval

		/// <summary>
		/// Appends the sorted, case-insensitive list of symbols of the requested type to the combo
		/// box without clearing it first, so callers clear the box. An empty file name adds
		/// nothing.
		/// </summary>
		void RefreshSymbList(string  strFile, int symb, ComboBox lb, string strchannel)
		{
			if (strFile.Length > 0)
			{
				CDB		hDB = null;
				CLST		hLSTData = null;
				string	strCSymb="";
				hLSTData = CLST.Create(4096);
				// Symbol type 1 is used by RefreshControls for groups, and the channel type is
				// used for the sensor and ID lists.
				hDB = CDB.Open(strFile, "SUPER","");
				hDB.SymbLST(hLSTData, symb);
				hLSTData.Sort((int)LST_SORT_TYPE.ASCENDING, (int)LST_SORT_FLAGS.NOCASE);
				for (int i = 0; i < hLSTData.iSize(); i++)
				{
					strCSymb = "";
					// Only column 0 of each list item, the symbol name, is copied into the combo
					// box.
					hLSTData.GtItem(0,i,ref strCSymb);
					lb.Items.Add(strCSymb);
				}

				//clean up data member CLST
				hLSTData.Dispose();

				if(strchannel.Length > 0)
				{
					// Setting SelectedItem raises SelectedIndexChanged. For cbchannel that handler
					// opens the site database itself, so this handle is released first and
					// reopened only to be disposed just below.
					if(hDB.iExistSymb(strchannel,symb) != 0)
					{
						hDB.Dispose();
						lb.SelectedItem = strchannel;
						hDB = CDB.Open(strFile, "SUPER","");
					}
				}
				hDB.Dispose();
			}//end if length >0	
		}//end refreshsymblist

		//refresh the controls
		void RefreshControls()
		{				
			// The boxes are cleared because RefreshSymbList only appends; without this, every
			// refresh would duplicate the entries.
			cbchannel.Items.Clear();
			cbidchannel.Items.Clear();
			cbgroup.Items.Clear();

			// The site is derived only while its box is empty. If no site name is known either,
			// the database current in the desktop becomes the site and is unloaded so it can be
			// opened here.
			if(tbsitegdb.Text.Length <= 0)
			{
				if(m_strSiteGDB.Length <= 0 && m_strCurGDB.Length > 0)
				{
					//unload the active gdb
					if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strCurGDB)==1)
					{
						//close it
						Ixritra.Desktop.GXNet.CEDB.UnLoad(m_strCurGDB);
					}
					
					//store in member variable
					GeoEngine.Core.GXNet.CSYS.IAbsoluteFileName(m_strCurGDB,ref m_strSiteCombined);
					m_strSiteDirectory = Path.GetDirectoryName(m_strSiteCombined);
					m_strSiteGDB = Path.GetFileName(m_strSiteCombined);
				}
				
				tbsitegdb.Text = m_strSiteGDB;
				// The combined path is rebuilt from the two parts; when both are empty, so is the
				// result.
				m_strSiteCombined = Path.Combine(m_strSiteDirectory,m_strSiteGDB);
				//close it
				if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strSiteCombined)==1)
				{
					//close it before use it
					Ixritra.Desktop.GXNet.CEDB.UnLoad(m_strSiteCombined);
				}
			}


			// An empty target box takes the last stored target name.
			if(tbtargetgdb.Text.Trim().Length <= 0)
			{
				tbtargetgdb.Text = m_strTargetGDB;
			}

			if(tbtargetgdb.Text.Trim().Length > 0)
			{
				// An existing target is resolved against the current target directory and made
				// absolute. If it is loaded in the desktop it is unloaded, and its path is
				// recorded the first time this happens.
				if(CSYS.iFileExist(Path.Combine(m_strTargetDirectory,tbtargetgdb.Text.Trim())) == 1)
				{
					CSYS.IAbsoluteFileName(Path.Combine(m_strTargetDirectory,tbtargetgdb.Text.Trim()),ref m_strTargetCombined);
					m_strTargetDirectory = Path.GetDirectoryName(m_strTargetCombined);
					m_strTargetGDB = Path.GetFileName(m_strTargetCombined);
					if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strTargetCombined) == 1)
					{
						if(m_bFirst == 1) 
						{
							m_strCurTargetGDB = m_strTargetCombined;
							m_bFirst = 0;
						}
						//close it
						Ixritra.Desktop.GXNet.CEDB.UnLoad(m_strTargetCombined);
					}
				}
				else
				{
					// A target name that does not exist is created at once with the same creation
					// arguments btnok_Click uses. Simply naming a new target therefore creates the
					// file.
					m_strTargetGDB = tbtargetgdb.Text.Trim();
					m_strTargetCombined = Path.Combine(m_strTargetDirectory,m_strTargetGDB);
					CDB.Create(m_strTargetCombined,200,50,270,10,100,"SUPER","");
				}
			}
			// Group and ID-channel lists come from the target database and are filled only when
			// that file exists. The sensor channel list always comes from the site database.
			RefreshSymbList(m_strSiteCombined,(int)DB_SYMB_TYPE.CHAN,cbchannel, m_strChannel);
			if(CSYS.iFileExist(m_strTargetCombined) == 1)
			{
				RefreshSymbList(m_strTargetCombined,1,cbgroup,m_strGroup);
				RefreshSymbList(m_strTargetCombined,(int)DB_SYMB_TYPE.CHAN,cbidchannel,m_strIDChannel);
			}

			//highlight the last used variables:channel, group and so on
			if(m_strChannel.Trim().Length > 0)
			{
				cbchannel.Text = m_strChannel.Trim();
			}
			if(m_strGroup.Trim().Length > 0)
			{
				cbgroup.Text = m_strGroup.Trim();
			}
			if(m_strIDChannel.Trim().Length > 0)
			{
				cbidchannel.Text = m_strIDChannel.Trim();
			}
			// The radio button mirrors m_iCreatePly: checked for 1, unchecked for anything else.
			rbtcreatepolygons.Checked = m_iCreatePly == 1 ? true:false;
			//geomagnetic field
			Settextval(tbinclination,m_rInclination);
			Settextval(tbdeclination,m_rDeclination);
			Settextval(tbtotalfield,m_rTotalField);
			Settextval(tblongitude,m_rLongitude);
			Settextval(tblatitude,m_rLatitude);
			Settextval(tbaltitude,m_rAltitude);
			// Only an empty date box gets today's date. Calculate IGRF is enabled at the same
			// time, without checking the position boxes.
			if(tbdate.Text.Trim().Length <= 0)
			{
				m_rDate = CSYS.rDate();
				CSTR.IFormatDate(m_rDate,ref m_strDate,10,2);
				tbdate.Text = m_strDate;
				btnIGRF.Enabled = true;
			}

			// Each write fires the box's handler. For example, tbazimuthdeviatn's handler flips a
			// negative stored value to positive.
			Settextval(tbdipolestretch,m_rDipolestretch);
			Settextval(tbazimuthdeviatn,m_rAzimuthdeviatn);
			Settextval(tbsliceexpansion,m_rSliceexpansion);
			Settextval(tbfootprint,m_rFootprint);
			Settextval(tbsearchrad,m_rSearchrad);
			Settextval(tbampthreshold,m_rAmpthreshold);
			Settextval(tbratio,m_rRatio);
			Settextval(tbminpoints,m_iMinpoints);
			Settextval(tbnumslices,m_nSlices);
			// Writing the percentile boxes fires their handlers, which look up m_hST and fill the
			// background, minimum and maximum sensor-value boxes.
			if(m_rPercbk==CSYS.rDUMMY) {m_rPercbk = 50;}
			if(m_rPercmin == CSYS.rDUMMY) {m_rPercmin = 31;}
			if(m_rPercmax == CSYS.rDUMMY) {m_rPercmax = 69;}
			Settextval(tbpercbk,m_rPercbk);
			Settextval(tbpercmin,m_rPercmin);
			Settextval(tbpercmax,m_rPercmax);

		}//end refreshcontrols

		/// <summary>
		/// Shares one OpenFileDialog between site and target browsing. Both refs change only when
		/// the user presses OK; a cancel leaves them as they were.
		/// </summary>
		private void filebrowse(string strExt, bool bFileExist,string strFilter,ref string strFile,ref string strFileDirectory)
		{
			try
			{
				this.openFileDialoggdb.DefaultExt = strExt;
				this.openFileDialoggdb.CheckFileExists = bFileExist;
				this.openFileDialoggdb.CheckPathExists = true;
				this.openFileDialoggdb.ValidateNames = true;
				this.openFileDialoggdb.Filter = strFilter;
				this.openFileDialoggdb.RestoreDirectory = true;
				this.openFileDialoggdb.FileName = Path.GetFileName(strFile);
				// The starting folder is the supplied directory, else the working directory, else
				// IGetPath(0), else C:\.
				this.openFileDialoggdb.InitialDirectory = strFileDirectory.Length > 0 ? strFileDirectory : this.m_strWorkDirectory;

				// This block runs only when the chosen starting folder is still empty or no
				// working directory is set.
				if(m_strWorkDirectory == null || openFileDialoggdb.InitialDirectory.Length == 0)
				{
					string szTemp=""; 
					CSYS.IGetPath(0,ref szTemp);
					if(szTemp.Length > 0)
					{
						openFileDialoggdb.InitialDirectory = szTemp;
					}
					else
					{
						openFileDialoggdb.InitialDirectory = "C:\\" ;
					}
				}

				DialogResult res= openFileDialoggdb.ShowDialog();
				if(res == DialogResult.OK )
				{
					strFileDirectory = Path.GetDirectoryName(openFileDialoggdb.FileName);
					strFile = Path.GetFileName(openFileDialoggdb.FileName);
				}
			}
			catch(Exception e)
			{
				// Failures are raised through the GX error mechanism, with the exception message
				// and the directory as tags.
				CSYS.Error("ixritra.ger", "filebrowse", 12008);
				CSYS.ErrorTag("%1", e.Message);
				CSYS.ErrorTag("%2", strFileDirectory);
			}
		}//end filebrowse
		#region button events
		/// <summary>
		/// Text in the box may include a relative folder; it is resolved against the current site
		/// directory before browsing starts.
		/// </summary>
		private void btnsitfilebrowse_Click(object sender, System.EventArgs e)
		{
			if(tbsitegdb.Text.Trim().Length > 0)
			{
				this.m_strSiteGDB = Path.GetFileName(tbsitegdb.Text.Trim());
				this.m_strSiteDirectory = Path.GetDirectoryName(Path.Combine(m_strSiteDirectory,tbsitegdb.Text.Trim()));
			}
			//browse to get file path
			filebrowse("gdb", false,"Ixritra Database (*.gdb)" + '|' + "*.gdb", ref m_strSiteGDB,ref m_strSiteDirectory);
			//come together
			m_strSiteCombined = Path.Combine(m_strSiteDirectory,m_strSiteGDB);
			//nothing to open: the browse was cancelled, or the file chosen does not exist
			if(CSYS.iFileExist(m_strSiteCombined)==0) return;
			//close it, this step must be done before use it
			if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strSiteCombined)==1)
			{
				//close it
				Ixritra.Desktop.GXNet.CEDB.UnLoad(m_strSiteCombined);
			}

			// Order matters here. RefreshControls re-derives the site only while the box is empty,
			// so the box is filled first; bins and position are then computed from the new site,
			// and only after that is the OK state checked.
			tbsitegdb.Text = m_strSiteGDB;
			RefreshControls();
			GetSiteFileLatLong_Bins();
			//checks if the ok button should be enabled
			EnableOKButton();
		}//end btnsitfilebrowse_click


		//get the lat long from site file
		void GetSiteFileLatLong_Bins()
		{
			// Scans the X and Y channels of every selected line to find the site extent and point
			// count. From these it sets the bin window, grid size and snapped bounds, and projects
			// the centre to latitude and longitude. Without a valid projection only the database
			// is closed again.
			CIPJ		hIPJ =CIPJ.Create();
			CST		hST = null;
			CST		hSTY = null;

			m_hSDB = CDB.Open(m_strSiteCombined, "SUPER","");
			int		iX = m_hSDB.GetXYZChanSymb(0);		//X channel
			m_hSDB.GetIPJ(iX,hIPJ);
			if(hIPJ.bIsValid())
			{
				int iY = m_hSDB.GetXYZChanSymb(1);		//Y channel
				m_hSDB.LockSymb(iY, 0, -1);
				m_hSDB.LockSymb(iX, 0, -1);
				// One buffer is reused per line, first for X and then for Y, with each feeding its
				// own statistics object.
				CVV h_vvD = CVV.Create(1,0);
				
				hST = CST.Create();

				hSTY = CST.Create();

				for (int iLine = m_hSDB.FirstSelLine(); iLine != -1; iLine = m_hSDB.NextSelLine(iLine))
				{
					m_hSDB.LockSymb(iLine, 0,-1);
					m_hSDB.GetChanVV(iLine,iX,h_vvD);
					hST.DataVV(h_vvD);
					m_hSDB.GetChanVV(iLine,iY,h_vvD);
					hSTY.DataVV(h_vvD);
					m_hSDB.UnLockSymb(iLine);
				}

				double		rX1,rXn,rY1,rYn;
				int			iPnts;

				rX1 = hST.rGetInfo(3);		//minimum
				rXn = hST.rGetInfo(4);		//maximum
				rY1 = hSTY.rGetInfo(3);
				rYn = hSTY.rGetInfo(4);
				iPnts = (int)hSTY.rGetInfo(0);	//number of items
				hSTY.Dispose();
				hST.Dispose();
				h_vvD.Dispose();

				m_hSDB.UnLockSymb(iY);
				m_hSDB.UnLockSymb(iX);

				// The window starts as the larger extent, rounded up to the next multiple of 10.
				// An extent of 123.4 gives (long)(133.4/10)*10 = 130, and an extent of exactly 130
				// gives 140.
				m_rWindow = rXn - rX1 >  rYn - rY1 ? rXn - rX1 : rYn - rY1;
				m_rWindow = (long)((m_rWindow + 10)/10)*10;

				double	t;
				int		i, iLog10;
				// Splitting happens only when iPnts*8 exceeds 16777215. m_nY is that ratio rounded
				// to the nearest integer: 5,000,000 points give 48,388,607/16,777,215, which
				// truncates to 2.
				if (iPnts * 8 > (16777215))
				{
					m_nY = (iPnts * 8 + 16777215/2) / 16777215;
					// The window is enlarged by one bin share and then divided: w = (w + w/nY)/nY.
					// For example, 1000 with nY=2 becomes 1500/2 = 750.
					m_rWindow = m_rWindow + m_rWindow / m_nY;
					m_rWindow = m_rWindow / m_nY;
					// Rounds the window up to the steps 2, 2.5, 5, 6, 7.5 or 10 within its decade,
					// using the fractional part of log10. For 700 the fraction is about 0.845,
					// which is not below log10(6) but is below log10(7.5), so t=7.5 and the loop
					// scales it to 750.
					t = CMATH.rLog10(m_rWindow);
					iLog10 = (int)t;
					t = t - iLog10;
					if (t < CMATH.rLog10(2))
						t = 2;
					else if (t < CMATH.rLog10(2.5))
						t = 2.5;
					else if (t < CMATH.rLog10(5))
						t = 5;
					else if (t < CMATH.rLog10(6))
						t = 6;
					else if (t < CMATH.rLog10(7.5))
						t = 7.5;
					else if (t < CMATH.rLog10(10))
						t = 10;

					for (i = 0; i < iLog10; i++)
					{
						t = t * 10;
					}
					// The cast truncates any fraction left by the repeated multiplication.
					m_rWindow = (long) (t);

					// The lower bounds snap down and the upper bounds snap up to window multiples.
					// With a window of 750, x from 1234 to 3100 becomes 750 to 3750, and nX =
					// (int)(3000*1.0000001/750) = 4; the factor keeps an exact multiple from
					// truncating one short.
					m_rX1 = (long) ((rX1 + (1e-8)) / m_rWindow) * m_rWindow;
					m_rXn = (long) ((rXn + m_rWindow * 0.99) / m_rWindow) * m_rWindow;
					m_rY1 = (long) ((rY1 + (1e-8)) / m_rWindow) * m_rWindow;
					m_rYn = (long) ((rYn + m_rWindow * 0.99) / m_rWindow) * m_rWindow;
					m_nX = (int) (((m_rXn - m_rX1) * 1.0000001) / m_rWindow);
					m_nY = (int) (((m_rYn - m_rY1) * 1.0000001) / m_rWindow);
				}
				else
				{
					// With few points a single bin covers the raw extent, and the window is made
					// ten times larger and truncated, so 130 becomes 1300.
					m_rX1 = rX1; m_rXn = rXn; m_rY1 = rY1; m_rYn = rYn;
					m_nX = 1;
					m_nY = 1;
					m_rWindow = m_rWindow * 10;
					m_rWindow = (long)m_rWindow;
				}
				
				double	rX,rY;
				double	rLat,rLon;
				// The centre of the extent is converted. Each coordinate is treated as longitude
				// or latitude only when the conversion changed it; an unchanged value leaves the
				// member and the box as they were.
				rX = (m_rX1 + m_rXn) / 2;
				rY = (m_rY1 + m_rYn) / 2;
				rLon = rX;
				rLat = rY;
				CPJ PJ = CPJ.CreateIPJ(hIPJ,null);
				PJ.ConvertXY(ref rX, ref rY);
				String	strLon="",strLat="";
				if(rX != rLon)
				{
					m_rLongitude = rX;
					CSTR.IFormatR2(rX,ref strLon,8,2);
					// Writing the box fires tblongitude_TextChanged, which parses the value back
					// and re-evaluates the IGRF button.
					tblongitude.Text = strLon;
				}
				if(rY != rLat)
				{
					m_rLatitude = rY;
					CSTR.IFormatR2(rY,ref strLat,8,2);
					tblatitude.Text = strLat;
				}
				PJ.Dispose();
			}
			hIPJ.Dispose();
			//don't forget dispose CDB in the end
			m_hSDB.Dispose();
		}//end 	GetSiteFileLatLong_Bins()

		/// <summary>
		/// Unlike site browsing, a cancelled or non-existent target still goes through: the box
		/// takes the name, and RefreshControls creates the file when it is missing.
		/// </summary>
		private void btntarfilebrowze_Click(object sender, System.EventArgs e)
		{
			if(tbtargetgdb.Text.Trim().Length > 0)
			{
				this.m_strTargetGDB = Path.GetFileName(tbtargetgdb.Text.Trim());
				this.m_strTargetDirectory = Path.GetDirectoryName(Path.Combine(m_strTargetDirectory,tbtargetgdb.Text.Trim()));
			}

			//browse to get file path
			filebrowse("gdb", false,"Ixritra Database (*.gdb)" + '|' + "*.gdb", ref m_strTargetGDB,ref m_strTargetDirectory);
			//come together
			m_strTargetCombined = Path.Combine(m_strTargetDirectory,m_strTargetGDB);			

			tbtargetgdb.Text = m_strTargetGDB;

			//if the target databse is loaded, close it
			if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strTargetCombined) == 1)
			{
				//close it
				Ixritra.Desktop.GXNet.CEDB.UnLoad(m_strTargetCombined);
				//after clustering, it should be loaded again
				m_strCurTargetGDB = m_strTargetCombined;
			}
			RefreshControls();
			//EnableOKButton
			EnableOKButton();
		}//end btntarfilebrowze_click

		/// <summary>
		/// Used on the non-interactive path: it only opens the site database named in the box and
		/// closes it. Errors are shown and then cleared from the GX error stack.
		/// </summary>
		void Execute()
		{
			try	
			{
				//site database
				this.m_hSDB = CDB.Open(Path.Combine(this.m_strSiteDirectory,this.tbsitegdb.Text.Trim()),"SUPER","");
				this.m_hSDB.Dispose();
			}
			catch( Exception e )
			{
				MessageBox.Show(e.Message);
				CSYS.iClearErrAP();
			}
		}//end Execute
		/// <summary>
		/// Requires date, altitude, latitude and longitude to be non-empty. It parses them, has
		/// CIGRF compute total field, inclination and declination into the members, then writes
		/// them to the boxes, whose handlers parse them back and re-check OK.
		/// </summary>
		private void btnIGRF_Click(object sender, System.EventArgs e)
		{
			String str="";
			if(tbdate.Text.Trim().Length<=0) {MessageBox.Show("Please provide date."); return;}
			if(tbaltitude.Text.Trim().Length<=0) {MessageBox.Show("Please provide altitude.");return;}
			if(tblatitude.Text.Trim().Length<=0) {MessageBox.Show("Please provide latitude.");return;}
			if(tblongitude.Text.Trim().Length <=0) {MessageBox.Show("Please provide longitude.");return;}
			m_rDate = CSTR.rScanDate(tbdate.Text,2);
			m_rAltitude = CSTR.rScanR(tbaltitude.Text.Trim());
			m_rLatitude = CSTR.rScanR(tblatitude.Text.Trim());
			m_rLongitude = CSTR.rScanR(tblongitude.Text.Trim());

			CIGRF hGrf = CIGRF.Create(m_rDate,CSYS.iDUMMY,"igrf.dat");
			hGrf.Calc(m_rAltitude,m_rLongitude,m_rLatitude,ref m_rTotalField,ref m_rInclination,ref m_rDeclination);
			hGrf.Dispose();

			//show the result value
			CSTR.IFormatReal(m_rTotalField,ref str, 0, 10, 2);
			tbtotalfield.Text = str;
			CSTR.IFormatReal(m_rInclination,ref str, 0, 10, 2);
			tbinclination.Text = str;
			CSTR.IFormatReal(m_rDeclination,ref str, 0, 10, 2);
			tbdeclination.Text = str;
		}
		/// <summary>
		/// No date parsing happens while typing; the date is checked when the box loses focus.
		/// </summary>
		private void tbdate_TextChanged(object sender, System.EventArgs e)
		{

		}

		private void tbdate_Leave(object sender, System.EventArgs e)
		{
			// m_rDate and m_strDate are updated, then the IGRF button is re-evaluated, which
			// parses the date a second time.
			GetDateVal(this.tbdate,ref m_rDate);
			//switch on calculateIGRF
			activateIGRFbtn();
	
		}

		private void rbtcreatepolygons_Click(object sender, System.EventArgs e)
		{
			//a lone radio button: each click turns the option over
			rbtcreatepolygons.Checked = m_iCreatePly == 0;
			m_iCreatePly = rbtcreatepolygons.Checked ? 1 : 0;
		}
		private void tcclustering_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Switching tabs re-checks the OK state, which can show parse messages for invalid
			// boxes.
			EnableOKButton();
		}
		#endregion

		#region update amplitude thrsholds
		/// <summary>
		/// Recomputes the amplitude threshold only while the fix box is unchecked. Empty sensor
		/// boxes reset their member to rDUMMY, and a threshold is set only when min &lt; background
		/// &lt; max.
		/// </summary>
		private void updateAmplitudeThreshold()
		{
			if(ckbampthreshold.Checked == false)
			{
				if(tbsensubk.Text.Trim().Length > 0)
				{
					GetTextVal(tbsensubk,ref m_rSensubk);
				}
				else
				{
					m_rSensubk = CSYS.rDUMMY;
				}

				if(tbsensumax.Text.Trim().Length > 0)
				{
					GetTextVal(tbsensumax,ref m_rSensumax);
				}
				else
				{
					m_rSensumax = CSYS.rDUMMY;
				}

				if(tbsensumin.Text.Trim().Length > 0)
				{
					GetTextVal(tbsensumin,ref m_rSensumin);
				}
				else
				{
					m_rSensumin = CSYS.rDUMMY;
				}
	
				if(m_rSensumin != CSYS.rDUMMY && m_rSensubk != CSYS.rDUMMY && m_rSensumax != CSYS.rDUMMY
					&& m_rSensubk > m_rSensumin && m_rSensumax > m_rSensubk)
				{
					// The threshold is three times the min-to-max span: min 40, background 50 and
					// max 62 give (62-40)*3 = 66. Writing the box then stores it through
					// tbampthreshold_TextChanged.
					m_rAmpthreshold = (m_rSensumax - m_rSensumin)*3;
					Settextval(tbampthreshold,m_rAmpthreshold);
				}
			}
		}
		private void tbpercmin_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbpercmin,ref m_rPercmin);
			// The percentile becomes a sensor value through the histogram in m_hST. Writing
			// tbsensumin then fires its own handler, which recomputes the amplitude threshold.
			m_rSensumin = m_hST.rEquivalentValue(m_rPercmin);
			Settextval(tbsensumin, m_rSensumin);
			EnableOKButton();
		}

		private void tbpercmax_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbpercmax,ref m_rPercmax);
			// Same conversion for the upper percentile; tbsensumax's handler also recomputes the
			// threshold.
			m_rSensumax = m_hST.rEquivalentValue(m_rPercmax);
			Settextval(tbsensumax, m_rSensumax);
			EnableOKButton();
		}

		private void tbpercbk_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbpercbk,ref m_rPercbk);
			// Background conversion; tbsensubk's handler re-checks OK but does not touch the
			// threshold.
			m_rSensubk = m_hST.rEquivalentValue(m_rPercbk);
			Settextval(tbsensubk, m_rSensubk);
			EnableOKButton();
		}
		#endregion

		#region activate OK button
		/// <summary>
		/// Counts filled entries and enables OK only when all 17 pass: 12 numeric probes
		/// (tbfootprint is probed twice) plus 5 names. Ratio, point and slice counts, overlap,
		/// percentiles, position and date are not checked.
		/// </summary>
		private void EnableOKButton()
		{
			double	rCheckValue = CSYS.rDUMMY;
			long	iNotDummys = 0;

			rCheckValue = CSYS.rDUMMY;
			// rCheckValue is reset before each probe, because an empty box or a lone sign leaves
			// it untouched and would otherwise carry over the previous result.
			GetTextVal(tbsensubk,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbsensumin,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbsensumax,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbdipolestretch,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbazimuthdeviatn,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbsearchrad,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbampthreshold,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbfootprint,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbinclination,ref rCheckValue);
			if (rCheckValue != GeoEngine.Core.GXNet.CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbdeclination,ref rCheckValue);
			if (rCheckValue != GeoEngine.Core.GXNet.CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbtotalfield,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			rCheckValue = CSYS.rDUMMY;
			GetTextVal(tbfootprint,ref rCheckValue);
			if (rCheckValue != CSYS.rDUMMY)
			{
				iNotDummys++;
			}

			// A name counts only with at least two characters after trimming.
			if(tbsitegdb.Text.Trim().Length>1) {iNotDummys++;}
			if(tbtargetgdb.Text.Trim().Length>1) {iNotDummys++;}			
			if(cbchannel.Text.Trim().Length>1)  {iNotDummys++;}
			if(cbidchannel.Text.Trim().Length>1) {iNotDummys++;}
			if(cbgroup.Text.Trim().Length>1) {iNotDummys++;}

			// A count above 16 means every probe passed.
			if (iNotDummys > 16)
			{
				btnok.Enabled = true;
			}
			else
			{
				btnok.Enabled = false;
			}
		}
		#endregion

		/// <summary>
		/// A bare name gets ".gdb" appended and is resolved against the current site directory. A
		/// missing file clears the box and stops before any refresh.
		/// </summary>
		private void tbsitegdb_Leave(object sender, System.EventArgs e)
		{
			string strExt = System.IO.Path.GetExtension(tbsitegdb.Text.Trim());
			if(strExt.Length <=0)
			{
				tbsitegdb.Text = tbsitegdb.Text.Trim()+".gdb";
			}
			this.m_strSiteGDB = Path.GetFileName(tbsitegdb.Text.Trim());
			this.m_strSiteDirectory = Path.GetDirectoryName(Path.Combine(m_strSiteDirectory,tbsitegdb.Text.Trim()));
			m_strSiteCombined = Path.Combine(m_strSiteDirectory,m_strSiteGDB);
			if(CSYS.iFileExist(m_strSiteCombined)==0)
			{
				MessageBox.Show("Please select an existing site database");
				tbsitegdb.Text ="";
				return;
			}
			// Same order as browsing: refresh the lists, compute bins and position, then re-check
			// OK.
			RefreshControls();
			GetSiteFileLatLong_Bins();
			EnableOKButton();
			
		}

		/// <summary>
		/// Appends ".gdb" when there is no extension. An existing file is made absolute; otherwise
		/// the folder comes from the typed text or, if none is given, from IGetDirectory(0), and
		/// RefreshControls creates the database.
		/// </summary>
		private void tbtargetgdb_Leave(object sender, System.EventArgs e)
		{
			string strExt = System.IO.Path.GetExtension(tbtargetgdb.Text.Trim());
			if(strExt.Length <=0)
			{
				tbtargetgdb.Text = tbtargetgdb.Text.Trim()+".gdb";
			}
			if(CSYS.iFileExist(Path.Combine(m_strTargetDirectory,tbtargetgdb.Text.Trim()))==1)
			{
				CSYS.IAbsoluteFileName(Path.Combine(m_strTargetDirectory,tbtargetgdb.Text.Trim()),ref m_strTargetCombined);
				m_strTargetGDB = Path.GetFileName(tbtargetgdb.Text.Trim());
				m_strTargetDirectory = Path.GetDirectoryName(m_strTargetCombined);
			}
			else
			{
				m_strTargetGDB = Path.GetFileName(tbtargetgdb.Text.Trim());
				m_strTargetDirectory = Path.GetDirectoryName(tbtargetgdb.Text.Trim());
				if(m_strTargetDirectory.Length <=0)
				{
					CSYS.IGetDirectory(0,ref m_strTargetDirectory);
				}
				m_strTargetCombined = m_strTargetDirectory + m_strTargetGDB;
			}
			RefreshControls();
			EnableOKButton();
		}

		/// <summary>
		/// Builds the channel histogram in two passes over the selected lines: the first finds min
		/// and max, and the second fills 1000 bins over [min-1, max+1]. Min 10 and max 90 give a
		/// range of 9 to 91.
		/// </summary>
		private void cbchannel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int		iZ, iPnt;
			double rPercent = 0;
			double rValue = 0;

			m_strChannel = cbchannel.Text.Trim();
			if(m_strChannel.Length > 0)
			{
				//close it before use it
				if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strSiteCombined)==1)
				{
					//close it
					Ixritra.Desktop.GXNet.CEDB.UnLoad(m_strSiteCombined);
				}
				m_hSDB = CDB.Open(m_strSiteCombined, "SUPER","");
				// A zero handle means the open failed; the method stops without touching the
				// statistics.
				if (m_hSDB.Handle == 0)
				{
					MessageBox.Show("Failed to open the site databsae");
					return;
				}
				if ((iZ = m_hSDB.FindSymb(m_strChannel, (int)DB_SYMB_TYPE.CHAN)) != -1)
				{
					CVV	h_vvD = CVV.Create(1,0);

					m_hST.Reset();
					m_hSDB.LockSymb(iZ,0,-1);
					for (iPnt = m_hSDB.FirstSelLine(); iPnt != -1; iPnt = m_hSDB.NextSelLine(iPnt))
					{
						m_hSDB.LockSymb(iPnt, 0,-1);
						m_hSDB.GetChanVV(iPnt,iZ,h_vvD);
						m_hST.DataVV(h_vvD);
						m_hSDB.UnLockSymb(iPnt);
					}

					m_rMin = m_hST.rGetInfo(3);		//minimum
					m_rMax = m_hST.rGetInfo(4);		//maximum

					m_hST.Reset();
					m_hST.Histogram2(1000,m_rMin-1,m_rMax+1);

					for (iPnt = m_hSDB.FirstSelLine(); iPnt != -1; iPnt = m_hSDB.NextSelLine(iPnt))
					{
						m_hSDB.LockSymb(iPnt, 0,-1);
						m_hSDB.GetChanVV(iPnt,iZ,h_vvD);
						m_hST.DataVV(h_vvD);
						m_hSDB.UnLockSymb(iPnt);
					}
					m_hSDB.UnLockSymb(iZ);
					//get value
					GetTextVal(tbpercbk,ref rPercent);
					rValue = m_hST.rEquivalentValue(rPercent);
					Settextval(tbsensubk,rValue);

					GetTextVal(tbpercmin,ref rPercent);
					rValue = m_hST.rEquivalentValue(rPercent);
					Settextval(tbsensumin,rValue);
					GetTextVal(tbpercmax,ref rPercent);
					rValue = m_hST.rEquivalentValue(rPercent);
					Settextval(tbsensumax,rValue);
				}
				// The site database is closed whether or not the channel was found.
				m_hSDB.Dispose();
				EnableOKButton();
			}
		}

		private void tbinclination_TextChanged(object sender, System.EventArgs e)
		{
			// The parsed value goes straight into the member used later by the IGRF result and by
			// rDip.
			GetTextVal(this.tbinclination,ref m_rInclination);
			EnableOKButton();
		}

		private void tbdeclination_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(this.tbdeclination,ref m_rDeclination);
			EnableOKButton();
		}

		private void tbtotalfield_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbtotalfield,ref m_rTotalField);
			EnableOKButton();
		}
		//switch on calculateIGRF
		void activateIGRFbtn()
		{
			int		iNotDummys=0;
			if(tblongitude.Text.Trim().Length>0) {iNotDummys++;}
			if(tblatitude.Text.Trim().Length >0) {iNotDummys++;}
			if(tbaltitude.Text.Trim().Length >0) {iNotDummys++;}
			if(tbdate.Text.Trim().Length >0) 
			{
				m_rDate = CSTR.rScanDate(tbdate.Text,2);
				if(m_rDate != GeoEngine.Core.GXNet.CSYS.rDUMMY)
				{
					iNotDummys++;
				}
				else
				{
					tbdate.Text = "";
					MessageBox.Show("Please enter a date (DD/MM/YYYY) in "+this.tbdate.Name);
				}
			}
			if (iNotDummys >3)
			{
				btnIGRF.Enabled = true;
			}
			else
			{
				btnIGRF.Enabled = false;
			}

		}
		private void tblongitude_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tblongitude,ref m_rLongitude);
			activateIGRFbtn();
		}

		private void tblatitude_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tblatitude,ref m_rLatitude);
			activateIGRFbtn();
		}

		private void tbaltitude_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbaltitude,ref m_rAltitude);
			activateIGRFbtn();
		}

		private void cbgroup_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_strGroup = cbgroup.Text.Trim();
			EnableOKButton();
		}

		/// <summary>
		/// Typing a group name updates the member just as picking one from the list does.
		/// </summary>
		private void cbgroup_TextChanged(object sender, System.EventArgs e)
		{
			m_strGroup = cbgroup.Text.Trim();
			EnableOKButton();

		}

		private void tbsensumin_TextChanged(object sender, System.EventArgs e)
		{
			// Changing the minimum recomputes the amplitude threshold before OK is re-checked.
			GetTextVal(tbsensumin,ref m_rSensumin);
			updateAmplitudeThreshold();
			EnableOKButton();
		}

		private void tbsensumax_TextChanged(object sender, System.EventArgs e)
		{
			// Changing the maximum also recomputes the threshold.
			GetTextVal(tbsensumax,ref m_rSensumax);
			updateAmplitudeThreshold();
			EnableOKButton();
		}

		private void tbsensubk_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbsensubk,ref m_rSensubk);
			EnableOKButton();
		}

		private void tbsearchrad_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbsearchrad,ref m_rSearchrad);

		}

		private void tbazimuthdeviatn_TextChanged(object sender, System.EventArgs e)
		{
			// A negative value is made positive, so -30 becomes 30; writing it back re-enters this
			// handler with the positive text.
			GetTextVal(tbazimuthdeviatn,ref  m_rAzimuthdeviatn);
			//check if there is negative value
			if(m_rAzimuthdeviatn < 0 && m_rAzimuthdeviatn != CSYS.rDUMMY)
			{
				m_rAzimuthdeviatn = -m_rAzimuthdeviatn;
				Settextval(tbazimuthdeviatn,m_rAzimuthdeviatn);
			}
		}

		private void tbsliceexpansion_TextChanged(object sender, System.EventArgs e)
		{
			// Same sign rule as the azimuth: -25 becomes 25.
			GetTextVal(tbsliceexpansion,ref m_rSliceexpansion);
			//check if there is negative value
			if(m_rSliceexpansion < 0 && m_rSliceexpansion != CSYS.rDUMMY)
			{
				m_rSliceexpansion = -m_rSliceexpansion;
				Settextval(tbsliceexpansion,m_rSliceexpansion);
			}
		}

		private void tbdipolestretch_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbdipolestretch,ref m_rDipolestretch);

		}

		private void tbfootprint_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbfootprint,ref m_rFootprint);

		}

		private void tboverlap_TextChanged(object sender, System.EventArgs e)
		{
			// An empty overlap box leaves m_rOverlap unchanged; btnok_Click replaces an unset
			// overlap with the footprint.
			GetTextVal(tboverlap,ref m_rOverlap);

		}

		private void tbampthreshold_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbampthreshold,ref m_rAmpthreshold);

		}

		private void tbminpoints_TextChanged(object sender, System.EventArgs e)
		{
			// The three advanced entries are parsed again by btnok_Click just before clustering.
			GetTextVal(tbminpoints,ref m_iMinpoints);


		}

		private void tbratio_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbratio,ref m_rRatio);


		}

		private void tbnumslices_TextChanged(object sender, System.EventArgs e)
		{
			GetTextVal(tbnumslices,ref m_nSlices);


		}

		#region Form buttons
		private void cbidchannel_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			m_strIDChannel = cbidchannel.Text.Trim();
			EnableOKButton();		

		}
		private void cbidchannel_TextChanged(object sender, System.EventArgs e)
		{
			// Typed ID channel names are taken just like selected ones.
			m_strIDChannel = cbidchannel.Text.Trim();
			EnableOKButton();		

		}
		//start dialog execution
		private void btnok_Click(object sender, System.EventArgs e)
		{
			// Validates the geometry and geomagnetic entries, then opens or creates the target and
			// handles an existing group. It flags the site channel against the amplitude band,
			// counts positive peaks and makes sure binned lines exist, then clusters each bin into
			// the new group.
			double	rUpper = CSYS.rDUMMY;
			double	rLower = CSYS.rDUMMY;

			CVV		vv;					//Data buffers
			CVV		hChanVV;			//channel names
			int		nChans = 0;
			int		iSens, iFlag;
			int		iLine = -1;
			int		iTGrp = -1;
			int		iFid = -1;
			int		iPosPeaks = 0;
			int		iN;										//# of points in channel of interest
			int		iSum;									//sum of dummy removed channels
			int		iSelect;
			int		i;

			Ixritra.Desktop.GXNet.CEXP	hExp = null;
			String			szExp;
			String	szString = "";

			String	szClusterFlag="ClusterFlag";			// masking channel name
			String	strUpper="";
			String	strLower="";
			double	rDip, rAngle, rWin;
			int		nX=0, nY = 0;
			int		iG = 0;
			String	szLineName="";
			CLST		hLSTData = null;

			//Get the last used variable first		
			GetTextVal(tbfootprint,ref m_rFootprint);
			GetTextVal(tbdipolestretch,ref m_rDipolestretch);
			GetTextVal(tboverlap, ref m_rOverlap);
			// Footprint and dipole stretch are required, and the footprint may not be smaller than
			// the stretch.
			if(m_rFootprint == CSYS.rDUMMY ||  m_rDipolestretch == CSYS.rDUMMY)
			{
				MessageBox.Show("Insufficient parameters.  Please complete the forms.");
				return;
			}
			else
				if(m_rFootprint < m_rDipolestretch)
			{
				MessageBox.Show("The footprint must be larger than the dipole stretch");
				return;
			}
			// A set overlap may not exceed the footprint; an unset overlap takes the footprint's
			// value.
			if(m_rOverlap != CSYS.rDUMMY)
			{
				if(m_rFootprint < m_rOverlap)
				{
					MessageBox.Show("The footprint must be larger than the overlap");
					return;
				}
			}
			else 
			{
				//set overlap to footprint for unique clusters
				m_rOverlap = m_rFootprint;
			}

			try
			{
				//check the geomagnetic field first
				
				if(tbdeclination.Text.Trim().Length<1 || tbinclination.Text.Trim().Length <1)
				{
					MessageBox.Show("Please check the inclination and declination entries.");
					return;
				}
				else
					if(tbtotalfield.Text.Trim().Length < 1)
				{
					MessageBox.Show("Please enter the geomagnetic field.");
					return;
				}
				// The target is created here with the same arguments RefreshControls uses when it
				// is still missing.
				if(CSYS.iFileExist(m_strTargetCombined) == 0)
				{
					CDB.Create(m_strTargetCombined,200,50,270,10,100,"SUPER","");
				}
				m_hTDB = CDB.Open(m_strTargetCombined,"SUPER","");
				// A zero handle means the open failed, so the locks are released and the handle
				// closed before returning.
				if(m_hTDB.Handle==0)
				{
					MessageBox.Show("The output database can not be opened.");
					m_hTDB.UnLockAllSymb();
					m_hTDB.Dispose();
					return;
				}
				//check if the group exists
				iTGrp = m_hTDB.FindSymb(cbgroup.Text.Trim(),1);
				// An existing group of the same name is deleted only after a Yes; a No closes the
				// target and leaves the dialog open.
				if(iTGrp != -1)
				{
					
					if(MessageBox.Show("The output group exists. Overwrite?","Yes/No",MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						m_hTDB.LockSymb(iTGrp,1,-1);
						m_hTDB.DeleteSymb(iTGrp);
					}
					else
					{
						m_hTDB.UnLockAllSymb();
						m_hTDB.Dispose();
						return;
					}
				}
				//channel exists
				if(this.m_strChannel.Length > 0)
				{
					// The band is centred on the background: background 50 and threshold 66 give
					// an upper bound of 116 and a lower bound of -16.
					rUpper = m_rSensubk + m_rAmpthreshold;
					rLower = m_rSensubk - m_rAmpthreshold;

					//Open data file
					this.m_hSDB = CDB.Open(this.m_strSiteCombined,"SUPER","");
					if(m_hSDB !=null)
					{
						//if channel name exist
						iSens = this.m_hSDB.FindSymb(m_strChannel, (int)DB_SYMB_TYPE.CHAN); 
						if (iSens != -1)
						{
							//masking channel
							iFlag = this.m_hSDB.FindSymb(szClusterFlag, (int)DB_SYMB_TYPE.CHAN);
							// The flag channel is created and committed only when the site
							// database lacks it.
							if (iFlag == -1)
							{
								iFlag = this.m_hSDB.CreateSymb(szClusterFlag,(int)DB_SYMB_TYPE.CHAN,0,2);
								this.m_hSDB.Commit();
							}
							CSTR.IFormatReal(rUpper,ref strUpper,0,12,4);
							CSTR.IFormatReal(rLower,ref strLower,0,12,4);
							// Builds one expression per run. For channel Mag it reads
							// ClusterFlag=(Mag>U)?1:((Mag<L)?-1:0); with U and L the formatted
							// bounds, so each point gets 1, -1 or 0.
							szExp = szClusterFlag+"=("+m_strChannel+">"+strUpper+")?1:(("+m_strChannel+"<"+strLower+")?-1:0);";
							try
							{
								// If the expression cannot be created, both databases are closed
								// and the method returns before any line is changed.
								hExp = Ixritra.Desktop.GXNet.CEXP.Create(m_hSDB,szExp,1024);
							}
							catch( Exception ex )
							{
								this.m_hSDB.Dispose();
								m_hTDB.UnLockAllSymb();
								m_hTDB.Dispose();
								MessageBox.Show("Failed to execute math expression ("+ ex.Message + ")");
								return;
							}

							vv = CVV.Create(1,0);

							m_hSDB.LockSymb(iSens, 0, -1);
							m_hSDB.LockSymb(iFlag, 1, -1);
							// The current selection is saved so that every later exit can restore
							// it.
							iSelect = m_hSDB.GetSelect();
							m_hSDB.Select("Sorted",1);
							for(iLine = this.m_hSDB.FirstSelLine(); iLine != -1; iLine = this.m_hSDB.NextSelLine(iLine))
							{
								m_hSDB.LockSymb(iLine,0,-1);
								// The flag is computed for each selected line while that line is
								// locked.
								Ixritra.Desktop.GXNet.CDU.Math( this.m_hSDB,iLine,hExp);
								this.m_hSDB.UnLockSymb(iLine);
							}

							hExp.Dispose();

							//count the points above the upper threshold
							for(iLine = this.m_hSDB.FirstSelLine(); iLine != -1; iLine = this.m_hSDB.NextSelLine(iLine))
							{
								m_hSDB.LockSymb(iLine,0,-1);
								this.m_hSDB.GetChanVV(iLine,iSens,vv);
								iN = vv.iLength();
								// After clipping at rUpper, the non-dummy count is taken as the
								// points above the band: 500 points with 480 dummies adds 20.
								Ixritra.Desktop.GXNet.CVVU.Clip(vv, rUpper, CSYS.rDUMMY, 0);
								iSum = vv.iCountDummies(0,-1);
								iPosPeaks += iN-iSum;
								m_hSDB.UnLockSymb(iLine);
							}
							m_hSDB.UnLockSymb(iSens);
							m_hSDB.UnLockSymb(iFlag);
							vv.Dispose();

							// Without a single positive peak the run stops, after restoring the
							// selection and closing both databases.
							if(iPosPeaks < 1)
							{
								m_hSDB.SetSelect(iSelect);
								this.m_hSDB.Dispose();
								m_hTDB.UnLockAllSymb();
								m_hTDB.Dispose();
								MessageBox.Show("No positive peaks.  Please modify your arguments.");
								return;
							}

							// The footprint acts as the bin name parameter when the bin line names
							// are generated.
							rWin = m_rFootprint;

							//get existing channels
							hLSTData = CLST.Create(4096);
							m_hSDB.SymbLST(hLSTData, (int)DB_SYMB_TYPE.CHAN);
							hLSTData.Sort((int)LST_SORT_TYPE.ASCENDING, (int)LST_SORT_FLAGS.NOCASE);
							nChans = hLSTData.iSize();

							// The site channel names are copied into a string buffer for
							// iBinSite_DU.
							hChanVV = CVV.Create(-64, nChans);
							for (i = 0; i < nChans; i++)
							{
								hLSTData.GtItem(0,i,ref szString);
								hChanVV.SetString(i, szString);
							}

							//Clean up data pointers
							hLSTData.Dispose();
							// Closed here because GetSiteFileLatLong_Bins opens and disposes
							// m_hSDB itself, recomputing m_nX, m_nY and m_rWindow from the whole
							// site.
							m_hSDB.Dispose();
								
							//using the site file spatial extent, not the spatial extent from unionline
							GetSiteFileLatLong_Bins();
							//open it again
							this.m_hSDB = CDB.Open(this.m_strSiteCombined,"SUPER","");
							if (m_hSDB.Handle == 0)
							{
								hChanVV.Dispose();
								MessageBox.Show("Can not open Site database.");
								return;
							}

							// Counts how many expected bin lines already exist in the site
							// database.
							for(nX = 0; nX < m_nX; nX++)
							{
								for(nY = 0; nY < m_nY; nY++)
								{
									Ixritra.PS.GXNet.CCSLIB.iGenerateLineName_DU(ref szLineName, this.m_rWindow, rWin, nX, nY);
									if(m_hSDB.iExistSymb(szLineName,1) == 1)
									{
										//count number of match
										iG ++;
									}
								}
							}

							// Fewer than three quarters of the expected bins, with at least 1
							// required, triggers rebinning: 2x2 bins need 3 existing, and a single
							// bin needs 1. iBinSite_DU takes m_rWindow by reference.
							if(iG < Math.Max(1,(this.m_nX*this.m_nY*3/4)))
							{
								//if number of matching bins is less than 75%
								//create new bins
								m_hSDB.Dispose();
								Ixritra.PS.GXNet.CCSLIB.iBinSite_DU(this.m_strSiteCombined,ref m_rWindow,rWin,hChanVV);
								hChanVV.Dispose();
								//Open it again
								this.m_hSDB = CDB.Open(this.m_strSiteCombined,"SUPER","");
								if (m_hSDB.Handle == 0)
								{
									MessageBox.Show("Can not open Site database.");
									return;
								}
							}
							else
							{
								// When the bins already exist, the flag expression is applied to
								// each bin line again, so the flags follow the current band.
								hChanVV.Dispose();
								//math on generated bins
								m_hSDB.LockSymb(iSens, 0, -1);
								m_hSDB.LockSymb(iFlag, 1, -1);

								// The earlier expression object was disposed, so it is created
								// again for the bin lines.
								hExp = Ixritra.Desktop.GXNet.CEXP.Create(m_hSDB,szExp,1024);
								for(nX = 0; nX < m_nX; nX++)
								{
									for(nY = 0; nY < m_nY; nY++)
									{
										Ixritra.PS.GXNet.CCSLIB.iGenerateLineName_DU(ref szLineName, m_rWindow, rWin, nX, nY);
										iLine = this.m_hSDB.FindSymb(szLineName,1);
										if(iLine != -1)
										{
											m_hSDB.LockSymb(iLine,0,-1);
											Ixritra.Desktop.GXNet.CDU.Math(this.m_hSDB,iLine,hExp);
											this.m_hSDB.UnLockSymb(iLine);
										}
									}
								}
								hExp.Dispose();
								m_hSDB.UnLockSymb(iSens);
								m_hSDB.UnLockSymb(iFlag);
							}
							m_hSDB.LockSymb(iSens, 0, -1);
							m_hSDB.LockSymb(iFlag, 0, -1);

							// The new group is tagged with class TARGETS. The ID channel is found
							// or created, and it is associated with the group only when it had to
							// be created.
							iTGrp = m_hTDB.CreateSymb(cbgroup.Text.Trim(),1, 0, 200);
							m_hTDB.LockSymb(iTGrp,1,-1);
							m_hTDB.SetGroupClass(iTGrp, "TARGETS");
							iFid = m_hTDB.FindSymb(cbidchannel.Text.Trim(), (int)DB_SYMB_TYPE.CHAN);
							if(iFid == -1)
							{
								iFid = m_hTDB.CreateSymb(cbidchannel.Text.Trim(),(int)DB_SYMB_TYPE.CHAN, 0, 3);
								if(iFid == -1)
								{
									MessageBox.Show("Can not create ID channel in the target database.");
									m_hSDB.SetSelect(iSelect);
									m_hSDB.UnLockAllSymb();
									this.m_hSDB.Dispose();
									m_hTDB.UnLockAllSymb();
									m_hTDB.Dispose();
									return;
								}
								m_hTDB.Associate(iTGrp,iFid);
							}
							m_hTDB.LockSymb(iFid,1,-1);
							// The advanced entries are re-parsed from their boxes just before use.
							GetTextVal(tbratio,ref m_rRatio);
							GetTextVal(tbminpoints,ref m_iMinpoints);
							GetTextVal(tbnumslices,ref m_nSlices);
							// Two angles are packed into one value: azimuth 55 and slice expansion
							// 25 give 55 + 1000*25 = 25055.
							rAngle = m_rAzimuthdeviatn + 1000 * m_rSliceexpansion;
							// A declination of 10 gives rDip = 80.
							rDip = 90 - m_rDeclination;
							m_iCreatePly = this.rbtcreatepolygons.Checked ? 1 : 0;
							// Every bin line that exists is clustered into the target group;
							// missing bins are skipped.
							for(nX = 0; nX < m_nX; nX++)
							{
								for(nY = 0; nY < m_nY; nY++)
								{
									Ixritra.PS.GXNet.CCSLIB.iGenerateLineName_DU(ref szLineName, m_rWindow, rWin, nX, nY);
									iLine = this.m_hSDB.FindSymb(szLineName, 1);
									if(iLine != -1)
									{
										m_hSDB.LockSymb(iLine,0,-1);
										Ixritra.PS.GXNet.CCSLIB.iCluster_DU(m_hSDB,iLine,iSens,iFlag,m_hTDB,iTGrp,
											iFid,m_rSensubk,m_rSensumin, m_rSensumax, m_rAmpthreshold, m_rSearchrad,m_rDipolestretch,
											m_rFootprint, m_rOverlap, m_rRatio, rAngle, rDip,
											m_iMinpoints,m_iMaxpoints,m_nSlices,m_iCreatePly);
										m_hSDB.UnLockSymb(iLine);
									}
								}
							}

							// The selection is restored and the locks and handles are released
							// before the settings are saved.
							m_hSDB.SetSelect(iSelect);
							m_hSDB.Select("Sorted",1);
							m_hSDB.UnLockAllSymb();
							this.m_hSDB.Dispose();
							m_hTDB.UnLockAllSymb();
							m_hTDB.Dispose();
						}
						else
						{
							this.m_hSDB.Dispose();
							m_hTDB.UnLockAllSymb();
							m_hTDB.Dispose();
							MessageBox.Show("There is no channel " + m_strChannel + " in the site database.");
							return;
						}
					}

					//--Done operations and clean up
					SetEnvVars();
					// A target unloaded earlier is loaded again with the new group as current
					// line. The temporary handle is disposed in finally even if SetCurLine throws.
					if(m_strCurTargetGDB.Length > 0)
					{
						if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strCurTargetGDB) == 0)
						{
							//reload only first time
							Ixritra.Desktop.GXNet.CEDB edbtmp = null;
							try
							{
								edbtmp = Ixritra.Desktop.GXNet.CEDB.Load(m_strCurTargetGDB);
								// Set the group
								edbtmp.SetCurLine(this.cbgroup.Text.Trim());
							}
							finally
							{
								if(edbtmp != null) {edbtmp.Dispose();}
							}
						}
					}
					// The database that was current when the form opened is reloaded if something
					// unloaded it.
					if(m_strCurGDB.Length > 0)
					{
						if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strCurGDB) == 0)
						{
							//reload only first time
							Ixritra.Desktop.GXNet.CEDB.Load(m_strCurGDB);
						}
					}	

				}//end length > 0
				else
				{
					// Without a sensor channel nothing is clustered and the dialog stays open.
					MessageBox.Show("Please select a channel first.");
					return;
				}



			}
			catch( Exception ex )
			{
				// Cleanup any failures...
				if(m_hTDB != null && m_hTDB.Handle != 0)
				{
					// On any failure, handles that are still open are released. The settings are
					// then saved and both desktop databases reloaded before the message is shown.
					m_hTDB.UnLockAllSymb();
					m_hTDB.Dispose();
				}
				if(m_hSDB != null && m_hSDB.Handle != 0)
				{
					m_hSDB.UnLockAllSymb();
					m_hSDB.Dispose();
				}

				if(hExp != null) {hExp.Dispose();}
				SetEnvVars();

				if(m_strCurGDB.Length > 0)
				{
					if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strCurGDB) == 0)
					{
						Ixritra.Desktop.GXNet.CEDB.Load(m_strCurGDB);
					}
				}
				if(m_strCurTargetGDB.Length > 0)
				{
					if(Ixritra.Desktop.GXNet.CEDB.iLoaded(m_strCurTargetGDB) == 0)
					{
						Ixritra.Desktop.GXNet.CEDB.Load(m_strCurTargetGDB);
					}
				}
				MessageBox.Show("Failed to execute clustering ("+ ex.Message + ")");
			}

			// Reached after success or after the catch; the early returns above skip it and leave
			// the form open for corrections.
			this.Dispose();

			return;
		}//end button ok pressed

		private void btnhelp_Click(object sender, System.EventArgs e)
		{
			//show help
			try
			{
				// Opens the help topic registered for this dialog's GX name.
				CSYS.DisplayHelp("geocsaetc_gxnet", "IXRITRA_GX_CS_DALNORIA_AETCCLUSTERPARAMS_RUN"); 
			}
			catch (Exception ex) //deal with exceptions from dialog
			{   
				MessageBox.Show("Error launching help topic for GXNAME (" + ex.Message + ")");
			}
		}//end button  help pressed
		#endregion

		/// <summary>
		/// The site box is read only when it loses focus, so typing has no effect here.
		/// </summary>
		private void tbsitegdb_TextChanged(object sender, System.EventArgs e)
		{
		
		}

    }//end of form class dalnoriaClusterParams
}//end of the namespace Ixritra.GX.CS.dalnoria
