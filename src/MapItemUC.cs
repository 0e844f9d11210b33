/*
 * Shows one map entry as a WinForms row and drives its download, checksum check and registration.
 * The constructor hooks the shared refresh timer and the entry's downloader. Downloader state
 * changes, most button clicks and worker completions call SetControl. SetControl moves onto the UI
 * thread and runs InitControl, which rebuilds labels, buttons and the pause icon from the item's
 * states and then calls SetProgress to redraw the bar and status text. Between those refreshes,
 * timer ticks redraw only the progress. A completed download whose checksums pass is registered
 * automatically on a BackgroundWorker. That worker works in-process for administrators, or
 * otherwise through an elevated child process set up through the shared CmdOptions singleton.
 */
#region Using Directives


using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;
using System.IO;

using MyDownloader.Core;
using MyDownloader.DlsMaps.Properties;
using WELNEVEL.NAVIS.MapRegister;

#endregion


namespace MyDownloader.DlsMaps.UI
{
	public class MapItemUC : UserControl
	{
		/// <summary>
		/// The entry whose download, checksum and registration states this row shows and changes;
		/// the control reads it on every refresh.
		/// </summary>
		DlsNgIndexItem item;
		/// <summary>
		/// Supplied by the caller rather than created here, so Dispose only unhooks its handler and
		/// leaves the timer running for others.
		/// </summary>
		Timer tmrRefresh;
		/// <summary>
		/// The pause and continue tooltips are both attached to pauseButton; SetPauseImageControls
		/// switches which one is active.
		/// </summary>
		ToolTip pauseTt;
		ToolTip continueTt;
		/// <summary>
		/// Created once; its text for registeredPictureBox is set from InitControl.
		/// </summary>
		ToolTip registeredTooltip;
	
		/// <summary>
		/// The shared timer and the item's downloader both hold this handler after construction.
		/// Dispose detaches them, so a disposed control is no longer kept reachable.
		/// </summary>
		public MapItemUC(DlsNgIndexItem item, Timer tmrRefresh)
		{
			// Both subscriptions are made before InitializeComponent. The SetControl call at the
			// end of the constructor is what first fills the child controls.
			this.tmrRefresh = tmrRefresh;
			this.tmrRefresh.Tick += tmrRefresh_Tick;
			this.item = item;
			if (item.Downloader != null)
			{
				item.Downloader.StateChanged += DownloaderStateChanged;
			}
			InitializeComponent();
			
			
			pauseTt = new ToolTip();
			continueTt = new ToolTip();
			registeredTooltip = new ToolTip();
			// Its text never changes, so no field keeps it.
			ToolTip removeTt = new ToolTip();
			removeTt.SetToolTip(removeBox, ResourceCore.btn_remove);
			pauseTt.SetToolTip(pauseButton, ResourceCore.btn_pause);
			continueTt.SetToolTip(pauseButton, ResourceCore.btn_continue);
			// The detail row with the raw state enums is shown only when the user setting asks for
			// it.
			flowLayoutPanel3.Visible = Settings.Default.View_state_details;
			SetControl();
		}
		
		delegate void SetControlDelegate();
		/// <summary>
		/// Every UI refresh goes through here. The disposed checks stop a late event from touching
		/// a destroyed row. Invoke is synchronous, so the caller waits until InitControl has
		/// finished on the UI thread.
		/// </summary>
		void SetControl()
		{
			if(this.IsDisposed||flowLayoutPanel1==null||flowLayoutPanel1.IsDisposed)
				return;
			
			if (flowLayoutPanel1.InvokeRequired)
			{
				var d = new SetControlDelegate(SetControl);
				
				if(this.IsDisposed||flowLayoutPanel1==null||flowLayoutPanel1.IsDisposed)
					return;
				
				flowLayoutPanel1.Invoke(d);
			}
			else
			{
				InitControl();
			}
		}
		
		/// <summary>
		/// Runs the registration off the UI thread. Both paths end in RunWorkerCompleted, which
		/// picks the new state and refreshes the row.
		/// </summary>
		public void StartRegistration()
		{
			bool result = false;
			
			BackgroundWorker bw = new BackgroundWorker();
			// For administrators, DoRegistration marshals the import back to the UI thread with
			// Invoke. The worker blocks until the import returns, so result is set only after it
			// is done.
			bw.DoWork += delegate(object o, DoWorkEventArgs ea) {
				try{
					//is computer app user administrator?
					var wp  = new WindowsPrincipal(WindowsIdentity.GetCurrent());
					bool isAdmin = wp.IsInRole( WindowsBuiltInRole.Administrator);
					
					if( isAdmin)
					{
						DoRegistration();
					}
					else
					{
						// CmdOptions is a shared singleton, so concurrent registrations from several
						// entries take turns with it until their process has ended.
						lock (CmdOptions.Instance)
						{
							// The child process gets its work only through the arguments built
							// from these three properties. That is why they are set and read
							// inside the same lock.
							CmdOptions.Instance.Items = new List<string>{item.LocalFile};
							CmdOptions.Instance.TargetPath = Settings.Default.MapFolder;
							CmdOptions.Instance.Action = "registration";
						
							using (var process = new System.Diagnostics.Process())
							{
								process.EnableRaisingEvents = false;
								process.StartInfo.RedirectStandardError =false;
								process.StartInfo.RedirectStandardOutput = false;
								// UseShellExecute must be true for the runas verb to ask Windows
								// for elevation; the redirect flags must stay false with it.
								process.StartInfo.UseShellExecute = true;
								process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
								process.StartInfo.CreateNoWindow = true;
								// The elevated process is the executable of the assembly that
								// contains MapRegister, resolved from its code base URI to a local
								// path.
								process.StartInfo.FileName = new Uri(System.Reflection.Assembly.GetAssembly(typeof(MapRegister)).EscapedCodeBase).LocalPath;
								process.StartInfo.Arguments=CmdOptions.Instance.ToString();
								process.StartInfo.Verb="runas";
								process.Start();
							    // Waiting here keeps the CmdOptions lock held until the elevated
							    // run ends.
							    process.WaitForExit();
							}
						}
					}
					
					// Only set when no exception was thrown. A cancelled elevation prompt throws
					// from Start and lands in the catch, so the completion handler then resets
					// the state from the file and the user can try again.
					result =true;
				}
				catch(Exception ex)
				{
					MapRegister.ShowError(ex.Message);
				}
			};
			// When the worker succeeded, the state is re-read from the actual registration through
			// CheckRegistrationExists instead of being assumed.
			bw.RunWorkerCompleted += delegate(object o, RunWorkerCompletedEventArgs ea) {
				if(result)
				{
					string path;
					bool registrationExist = MapRegister.CheckRegistrationExists(item.Name, out path);
					
					item.SetRegistrationMapState(registrationExist);
					
					SetControl();
				}
				else
				{
					item.SetRegistrationMapState(false);
					SetControl();
				}
				
			};
			bw.RunWorkerAsync();
		}
		
		
		/// <summary>
		/// Mirrors StartRegistration, but it passes the entry name rather than the local file and
		/// leaves TargetPath as it was. When result stays false, the completion handler changes
		/// nothing.
		/// </summary>
		public void StartDeregistration()
		{
			bool result = false;
			
			BackgroundWorker bw = new BackgroundWorker();
			bw.DoWork += delegate(object o, DoWorkEventArgs ea) {
				try{
					
					//is computer app user administrator?
					var wp  = new WindowsPrincipal(WindowsIdentity.GetCurrent());
					bool isAdmin = wp.IsInRole( WindowsBuiltInRole.Administrator);
					
					if( isAdmin)
					{
						DoDeregistration();
					}
					else
					{
						lock (CmdOptions.Instance)
						{
							CmdOptions.Instance.Items = new List<string>{item.Name};
							// StartRegistration sets Action back to "registration".
							CmdOptions.Instance.Action = "deregistration";
						
							using (var process = new System.Diagnostics.Process())
							{
								process.EnableRaisingEvents = false;
								process.StartInfo.RedirectStandardError =false;
								process.StartInfo.RedirectStandardOutput = false;
								process.StartInfo.UseShellExecute = true;
								process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
								process.StartInfo.CreateNoWindow = true;
								process.StartInfo.FileName = new Uri(System.Reflection.Assembly.GetAssembly(typeof(MapRegister)).EscapedCodeBase).LocalPath;
								process.StartInfo.Arguments=CmdOptions.Instance.ToString();
								process.StartInfo.Verb="runas";
								process.Start();
							    process.WaitForExit();
							}
						}
						
					}
					
					result =true;
				}
				catch(Exception ex)
				{
					MapRegister.ShowError(ex.Message);
				}
			};
			bw.RunWorkerCompleted += delegate(object o, RunWorkerCompletedEventArgs ea) {
				if(result)
				{
					string path;
					bool registrationExist = MapRegister.CheckRegistrationExists(item.Name, out path);
					
					item.SetRegistrationMapState(registrationExist);
					
					SetControl();
				}
				
			};
			bw.RunWorkerAsync();
		}
		
		delegate void RegistrationDelegate();
		/// <summary>
		/// Re-enters itself through Invoke, because MapRegister.ImportDatasetsForms receives this
		/// control and runs on its thread.
		/// </summary>
		void DoRegistration()
		{
			if(this.IsDisposed)
				return;
			
			if (this.InvokeRequired)
			{
				var d = new RegistrationDelegate(DoRegistration);
				
				if(this.IsDisposed)
					return;
				
				this.Invoke(d);
			}
			else
			{
				string targetFolder = Settings.Default.MapFolder;
				
				// The list always holds exactly one file, this entry's LocalFile, imported into
				// the configured map folder.
				MapRegister.ImportDatasetsForms(targetFolder,new List<string>(){this.item.LocalFile}, this);
			}
		}
		
		delegate void DeregistrationDelegate();
		/// <summary>
		/// Same UI-thread re-entry as DoRegistration. The progress label shows the registration
		/// state before and after the call.
		/// </summary>
		void DoDeregistration()
		{
				
			if(this.IsDisposed)
				return;
			
			if (this.InvokeRequired)
			{
				var d = new DeregistrationDelegate(DoDeregistration);
				
				if(this.IsDisposed)
					return;
				
				this.Invoke(d);
			}
			else
			{
				SetProgressString(item.RegistrationMapState.ToString());
				
				bool ok = MapRegister.DeregisterDatasetForm(item.Name,this);
				// SetRegistrationMapState gets the negation of the success flag: a successful
				// deregistration passes false.
				item.SetRegistrationMapState(!ok);
				
				SetProgressString(item.RegistrationMapState.ToString());
				
				SetControl();
			}
		}
		
		delegate void SetProgressDelegate();
		/// <summary>
		/// Called on every timer tick as well as from InitControl, so it must stay cheap and
		/// tolerate a disposed row.
		/// </summary>
		void SetProgress()
		{
			if(this.IsDisposed||downloadProgressBar==null||downloadProgressBar.IsDisposed)
				return;
			
			if (downloadProgressBar.InvokeRequired)
			{
				var d = new SetProgressDelegate(SetProgress);
				
				if(this.IsDisposed||downloadProgressBar==null||downloadProgressBar.IsDisposed)
					return;
				
				downloadProgressBar.Invoke(d);
			}
			else
			{
				SetProgressControls();
			}
		}
		
		void SetProgressControls()
		{
			if(downloadProgressBar==null||downloadProgressBar.IsDisposed)
				return;
			
			// Without a downloader the row is treated as finished: the bar is full and the state
			// text reads Completed.
			double progressValue = downloadProgressBar.Maximum;
			string stateDescription = DownloaderStateHelper.GetEnumLocalized(DownloaderState.Completed);
			if (item!=null)
			{
			if (item.Downloader != null)
			{
				progressValue = item.Downloader.Progress;
				stateDescription = DownloaderStateHelper.GetEnumLocalized(item.Downloader.State);
			}
			}
			// The format keeps at most two decimals. Example: Progress 42.567 gives
			// "<lbl_downloaded>: 42.57% - <state>", and the int cast below sets the bar to 42.
			string valueString = String.Format("{0}: {1:0.##}% - {2}",ResourceCore.lbl_downloaded, progressValue,stateDescription);
			if(item.RegistrationMapState==DlsNgIndexItem.RegistrationMapStateEnum.registering)
			{
				valueString+=", "+item.RegistrationMapStateLocal;
			}
			if(item.ChecksumState==DlsNgIndexItem.ChecksumStateEnum.checking)
			{
				valueString+=", "+ResourceCore.label_checking;
			}
			
			
			downloadProgressBar.Value = (int)progressValue;
			SetProgressString(valueString);
		}
		
		delegate void SetProgressStringDelegate(string s);
		/// <summary>
		/// Marshals the text onto the label's thread with Invoke and the string argument.
		/// </summary>
		void SetProgressString(string s)
		{
			if(this.IsDisposed||progressLabel==null||progressLabel.IsDisposed)
				return;
			
			if (progressLabel.InvokeRequired)
			{
				var d = new SetProgressStringDelegate(SetProgressString);
				
				if(this.IsDisposed||downloadProgressBar==null||downloadProgressBar.IsDisposed)
					return;
				
				progressLabel.Invoke(d, new object[] {
				                     	s
				                     });
			}
			else
			{
				SetProgressStringControls(s);
			}
		}
		
		void SetProgressStringControls(string s)
		{
			if(progressLabel==null||progressLabel.IsDisposed)
				return;
			
			progressLabel.Text = s;
		}
		
		/// <summary>
		/// The names describe what a click does next. paused shows the pause icon while the
		/// download is running, run shows the start icon while it is stopped, and invisible
		/// disables the button.
		/// </summary>
		enum PauseButtonState {invisible,paused,run}
		
		delegate void SetPauseImageDelegate(PauseButtonState pause);
		void SetPauseImage(PauseButtonState pause)
		{
			if(this.IsDisposed||pauseButton==null||pauseButton.IsDisposed)
				return;
			
			if (pauseButton.InvokeRequired)
			{
				var d = new SetPauseImageDelegate(SetPauseImage);
				
				if(this.IsDisposed||pauseButton==null||pauseButton.IsDisposed)
					return;
				
				pauseButton.Invoke(d, new object[]{pause});
			}
			else
			{
				SetPauseImageControls(pause);
			}
		}
		void SetPauseImageControls(PauseButtonState s)
		{
			if(pauseButton==null||pauseButton.IsDisposed)
				return;
			switch (s) {
				case PauseButtonState.paused:
					pauseButton.Text = "Pause";
					continueTt.Active=false;
					pauseTt.Active=true;
					pauseButton.Image = Resources.toolPause_Image;
					pauseButton.Enabled = true;
					pauseButton.Visible= true;
					break;
				case PauseButtonState.run:
					pauseButton.Text = "Continue";
					continueTt.Active=true;
					pauseTt.Active=false;
					pauseButton.Image = Resources.toolStart_Image;
					pauseButton.Enabled = true;
					pauseButton.Visible=true;
					break;
				// The invisible state still leaves the button visible, only disabled and without
				// an image, and it does not change which tooltip is active.
				default:
					pauseButton.Text = "End";
					pauseButton.Image = null;
					pauseButton.Enabled=false;
					pauseButton.Visible= true;
					break;
			}
		}
		
		/// <summary>
		/// Rebuilds the whole row from the item's current states. It must run on the UI thread,
		/// which SetControl guarantees.
		/// </summary>
		void InitControl()
		{
			nameLabel.Text = item.Name;
			descLabel.Text = item.LocalizedDesc;
			sizeLabel.Text = item.Size;
			
			downloadStateLabel.Text = item.DownloadMapState.ToString();
			registrationStateLabel.Text = item.RegistrationMapState.ToString();
			checksumStateLabel.Text = item.ChecksumState.ToString();
			
			if(item.ChecksumState==DlsNgIndexItem.ChecksumStateEnum.invalidChecked)
			{
				checksumLabel.Text=ResourceCore.label_invalid;
				checksumLabel.Visible=true;
			}
			else
			{
				checksumLabel.Visible=false;
			}
			if(isDownloadEnable())
			{
				downloadButton.Enabled=true;
			}
			else
			{
				downloadButton.Enabled=false;
			}
			
			// The same button serves both actions. Its text follows the state that
			// registrationButton_Click checks again in the same order, so a click does what the
			// label says.
			if(isRegistrationEnabled())
			{
				registrationButton.Enabled=true;
				registrationButton.Text=ResourceCore.button_registration;
			}
			else if(isDeregistrationEnabled())
			{
				registrationButton.Enabled=true;
				registrationButton.Text=ResourceCore.button_deregistration;
			}
			else
			{
				registrationButton.Enabled=false;
				registrationButton.Text=ResourceCore.button_registration;
			}
			
			
			// Reset first; only the Downloader branch below sets a visible pause or continue icon.
			SetPauseImage(PauseButtonState.invisible);
			
			if (item.Downloader == null){
				
				// Without a downloader, the progress area stays visible only for an already
				// downloaded entry, where SetProgressControls shows a full bar.
				if(item.DownloadMapState==DlsNgIndexItem.DownloadMapStateEnum.downloaded)
				{
					ProgressPanel.Visible = true;
					progressLabel.Visible = true;
					SetPauseImage(PauseButtonState.invisible);
				}
				else
				{
					ProgressPanel.Visible = false;
					progressLabel.Visible = false;
				}
			}
			else{
				switch (item.Downloader.State) {
					case DownloaderState.Paused:
					case DownloaderState.Moving:
						SetPauseImage(PauseButtonState.run);
						break;
					case DownloaderState.Completed:
					case DownloaderState.Checking:
						SetPauseImage(PauseButtonState.invisible);
						break;
					default:
						
							SetPauseImage(PauseButtonState.paused);
						
						break;
				}
				
				ProgressPanel.Visible = true;
				progressLabel.Visible = true;
			}
			
			
			if(item.RegistrationMapState==DlsNgIndexItem.RegistrationMapStateEnum.validRegistred)
			{
				registeredPictureBox.Image=MyDownloader.DlsMaps.Properties.Resources.circle_green;
			}
			else
			{
				registeredPictureBox.Image=MyDownloader.DlsMaps.Properties.Resources.circle_red;
			}
			// One ToolTip, made with the control, gets the new text on every refresh.
			registeredTooltip.SetToolTip(registeredPictureBox,item.RegistrationMapStateLocal);
			
			SetProgress();
		}
		
		/// <summary>
		/// Downloading is offered only for an available entry that is not already validly
		/// registered.
		/// </summary>
		bool isDownloadEnable()
		{
			return item.DownloadMapState==DlsNgIndexItem.DownloadMapStateEnum.avalable
					&& item.RegistrationMapState!=DlsNgIndexItem.RegistrationMapStateEnum.validRegistred;
	
		}
		bool isRegistrationEnabled()
		{
			return item.RegistrationMapState==DlsNgIndexItem.RegistrationMapStateEnum.avalableZip;
		}
		bool isDeregistrationEnabled()
		{
			return item.RegistrationMapState==DlsNgIndexItem.RegistrationMapStateEnum.validRegistred;
		}
		
		
		//button Download
		void downloadButton_Click(object sender, EventArgs e)
		{
			var file = item.File;
			var downloadFolder = Settings.Default.DownloadFolder;
			string filename = Path.Combine(downloadFolder, file);
			// The 2 is passed straight to DownloadManager.Add. The download is started only once
			// this control listens to it, so a download that ends at once is not missed.
			var downloader = DownloadManager.Instance.Add(item.ResourceLocation, item.Mirrors, filename, 2, false);
			item.Downloader = downloader;
			// The item's download state is synced from the new downloader before the first
			// refresh.
			item.SetDownloadMapStateEnumFromDownloaderState();
			downloader.StateChanged += DownloaderStateChanged;
			downloader.Start();
			
			SetControl();
		}
		
		/// <summary>
		/// The state is marked registering and the row refreshed before the worker starts. Because
		/// of that, the progress text shows the registering suffix while it runs.
		/// </summary>
		private void Registration()
		{
			item.RegistrationMapState = DlsNgIndexItem.RegistrationMapStateEnum.registering;
			SetControl();
			
			StartRegistration();
		}
		
		/// <summary>
		/// Runs DoDeregistration synchronously and then passes false to SetRegistrationMapState no
		/// matter what DoDeregistration produced.
		/// </summary>
		private void Deregistration()
		{
			item.RegistrationMapState = DlsNgIndexItem.RegistrationMapStateEnum.registering;
			SetControl();
			
			DoDeregistration();
			
			item.SetRegistrationMapState(false);
			
			SetControl();
		}
		
		
		/// <summary>
		/// Updates the download state from the downloader and refreshes on every change. Only the
		/// Completed state starts the checksum check, and a valid result moves straight on to
		/// registration. The check runs on the thread that raised the event, while SetControl moves
		/// each refresh to the UI thread.
		/// </summary>
		void DownloaderStateChanged(object sender, EventArgs eventArgs)
		{
			item.SetDownloadMapStateEnumFromDownloaderState();
			SetControl();
			if(item.Downloader.State.Equals(DownloaderState.Completed))
			{
				item.ChecksumState = DlsNgIndexItem.ChecksumStateEnum.checking;
				SetControl();
				if(item.CheckChecksums())
				{
					item.ChecksumState = DlsNgIndexItem.ChecksumStateEnum.validChecked;
					// Setting avalableZip before Registration lets isRegistrationEnabled and the
					// button text agree with the automatic start.
					item.RegistrationMapState = DlsNgIndexItem.RegistrationMapStateEnum.avalableZip;
					SetControl();
					
					//start registration
					
					Registration();
				}
				else
				{
					item.ChecksumState = DlsNgIndexItem.ChecksumStateEnum.invalidChecked;
					SetControl();
				}
			}
			SetControl();
		}
		
		
		
		void registrationButton_Click(object sender, EventArgs e)
		{
			
			if(isRegistrationEnabled())
			{
				Registration();
			}
			else if(isDeregistrationEnabled())
			{
				StartDeregistration();
			}
			else
			{
				// With neither action allowed, a click only disables the button until the next
				// refresh recomputes it.
				registrationButton.Enabled=false;
			}
		}
		
		/// <summary>
		/// Only the progress bar and text are redrawn on ticks; buttons and labels change only
		/// through SetControl.
		/// </summary>
		void tmrRefresh_Tick(object sender, EventArgs e)
		{
			SetProgress();
		}
		
		
		
		//button pause continue
		void pauseButton_Click(object sender, EventArgs e)
		{
			// Rows with no active downloader ignore clicks on the icon.
			if(item   == null || item.Downloader == null)
				return;
			// Uses the same state grouping as InitControl. Paused or Moving resumes the download,
			// Completed or Checking only hides the icon, and any other state pauses it.
			switch (item.Downloader.State) {
				
				case DownloaderState.Paused:
				case DownloaderState.Moving:
					SetPauseImage(PauseButtonState.paused);
					item.Downloader.Start();
					break;
				
				case DownloaderState.Completed:
				case DownloaderState.Checking:
					SetPauseImage(PauseButtonState.invisible);
					break;
				
				default:
					SetPauseImage(PauseButtonState.run);
					item.Downloader.Pause();
					break;
			}
			
		}
		
		void removeBox_Click(object sender, EventArgs e)
		{
			// The user must confirm before the local file is deleted.
			string labelText = String.Format(ResourceCore.msg_remove_file, item.LocalFile);
			string titleText = ResourceCore.msg_remove_file_title;
			
			DialogResult dialogResult = MessageBox.Show(this, labelText, titleText, MessageBoxButtons.YesNo);
			
			if (dialogResult.Equals(DialogResult.Yes)) {
				try {
					// The download is paused before the delete is attempted.
					if (item.Downloader!=null)
						item.Downloader.Pause();
					File.Delete(item.LocalFile);
				}
				catch {
					// On a failed delete the message is shown and the method returns, leaving the
					// item's states and downloader untouched.
					string labelText2 = String.Format(ResourceCore.msg_remove_file_failed, item.LocalFile);
					string titleText2 = ResourceCore.msg_remove_file_failed_title;
					MessageBox.Show(labelText2, titleText2, MessageBoxButtons.OKCancel);
					return;
				}
	
					// After a successful delete the entry is offered for download again, and a
					// waiting zip registration is marked as no longer available.
					item.DownloadMapState= DlsNgIndexItem.DownloadMapStateEnum.avalable;
					
					if(item.RegistrationMapState==DlsNgIndexItem.RegistrationMapStateEnum.avalableZip)
						item.RegistrationMapState =DlsNgIndexItem.RegistrationMapStateEnum.unavalableZip;
				
				
				// The downloader is dropped from the manager and unhooked. This lets a later
				// download click create a fresh one, and Dispose then has nothing left to detach.
				if (item.Downloader!=null)
				{
					item.Downloader.Pause();
					DownloadManager.Instance.RemoveDownload(item.Downloader);
					item.Downloader.StateChanged -= DownloaderStateChanged;
					item.Downloader=null;
				}
				SetControl();
			}
		}
		
		#region Fields
		
		private IContainer components = null;
		private Label nameLabel;
		private Button downloadButton;
		private FlowLayoutPanel flowLayoutPanel1;
		private Label descLabel;
		private Label downloadStateLabel;
		private Label registrationStateLabel;
		private Button registrationButton;
		private Label checksumStateLabel;
		private FlowLayoutPanel flowLayoutPanel2;
		private FlowLayoutPanel flowLayoutPanel3;
		private Label stateLabel;
		private FlowLayoutPanel flowLayoutPanel4;
		private FlowLayoutPanel ProgressPanel;
		private ProgressBar downloadProgressBar;
		private PictureBox pauseButton;
		private PictureBox removeBox;
		private PictureBox registeredPictureBox;
		private Label sizeLabel;
		private Label progressLabel;
		private Label checksumLabel;
		
		#endregion

		#region Dispose

		/// <summary>
		/// Releases the shared timer's handler and the current downloader's StateChanged handler
		/// only when disposing is true.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
				tmrRefresh.Tick -= tmrRefresh_Tick;
				if (item.Downloader != null)
					item.Downloader.StateChanged -= DownloaderStateChanged;
			}
			
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code
		
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary> 
		private void InitializeComponent()
		{
			this.nameLabel = new System.Windows.Forms.Label();
			this.downloadButton = new System.Windows.Forms.Button();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			this.registeredPictureBox = new System.Windows.Forms.PictureBox();
			this.descLabel = new System.Windows.Forms.Label();
			this.sizeLabel = new System.Windows.Forms.Label();
			this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
			this.stateLabel = new System.Windows.Forms.Label();
			this.downloadStateLabel = new System.Windows.Forms.Label();
			this.checksumStateLabel = new System.Windows.Forms.Label();
			this.registrationStateLabel = new System.Windows.Forms.Label();
			this.ProgressPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.downloadProgressBar = new System.Windows.Forms.ProgressBar();
			this.pauseButton = new System.Windows.Forms.PictureBox();
			this.removeBox = new System.Windows.Forms.PictureBox();
			this.progressLabel = new System.Windows.Forms.Label();
			this.flowLayoutPanel4 = new System.Windows.Forms.FlowLayoutPanel();
			this.registrationButton = new System.Windows.Forms.Button();
			this.checksumLabel = new System.Windows.Forms.Label();
			this.flowLayoutPanel1.SuspendLayout();
			this.flowLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.registeredPictureBox)).BeginInit();
			this.flowLayoutPanel3.SuspendLayout();
			this.ProgressPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pauseButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.removeBox)).BeginInit();
			this.flowLayoutPanel4.SuspendLayout();
			this.SuspendLayout();
			// 
			// nameLabel
			// 
			this.nameLabel.AutoSize = true;
			this.nameLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.nameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.nameLabel.Location = new System.Drawing.Point(21, 3);
			this.nameLabel.Name = "nameLabel";
			this.nameLabel.Size = new System.Drawing.Size(43, 15);
			this.nameLabel.TabIndex = 0;
			this.nameLabel.Text = "name";
			// 
			// downloadButton
			// 
			this.downloadButton.AutoSize = true;
			this.downloadButton.Location = new System.Drawing.Point(3, 3);
			this.downloadButton.Name = "downloadButton";
			this.downloadButton.Size = new System.Drawing.Size(145, 23);
			this.downloadButton.TabIndex = 1;
			this.downloadButton.Text = "Download and Registration";
			this.downloadButton.UseVisualStyleBackColor = true;
			this.downloadButton.Click += new System.EventHandler(this.downloadButton_Click);
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanel2);
			this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanel3);
			this.flowLayoutPanel1.Controls.Add(this.checksumLabel);
			this.flowLayoutPanel1.Controls.Add(this.ProgressPanel);
			this.flowLayoutPanel1.Controls.Add(this.progressLabel);
			this.flowLayoutPanel1.Controls.Add(this.flowLayoutPanel4);
			this.flowLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel1.MinimumSize = new System.Drawing.Size(350, 0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(350, 134);
			this.flowLayoutPanel1.TabIndex = 2;
			// 
			// flowLayoutPanel2
			// 
			this.flowLayoutPanel2.AutoSize = true;
			this.flowLayoutPanel2.Controls.Add(this.registeredPictureBox);
			this.flowLayoutPanel2.Controls.Add(this.nameLabel);
			this.flowLayoutPanel2.Controls.Add(this.descLabel);
			this.flowLayoutPanel2.Controls.Add(this.sizeLabel);
			this.flowLayoutPanel2.Location = new System.Drawing.Point(3, 3);
			this.flowLayoutPanel2.Name = "flowLayoutPanel2";
			this.flowLayoutPanel2.Size = new System.Drawing.Size(134, 18);
			this.flowLayoutPanel2.TabIndex = 8;
			// 
			// registeredPictureBox
			// 
			this.registeredPictureBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.registeredPictureBox.Image = MyDownloader.DlsMaps.Properties.Resources.circle_red;
			this.registeredPictureBox.Location = new System.Drawing.Point(3, 3);
			this.registeredPictureBox.Name = "registeredPictureBox";
			this.registeredPictureBox.Size = new System.Drawing.Size(12, 12);
			this.registeredPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.registeredPictureBox.TabIndex = 3;
			this.registeredPictureBox.TabStop = false;
			// 
			// descLabel
			// 
			this.descLabel.AutoSize = true;
			this.descLabel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.descLabel.Location = new System.Drawing.Point(70, 5);
			this.descLabel.Name = "descLabel";
			this.descLabel.Size = new System.Drawing.Size(30, 13);
			this.descLabel.TabIndex = 2;
			this.descLabel.Text = "desc";
			// 
			// sizeLabel
			// 
			this.sizeLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.sizeLabel.AutoSize = true;
			this.sizeLabel.Location = new System.Drawing.Point(106, 5);
			this.sizeLabel.Name = "sizeLabel";
			this.sizeLabel.Size = new System.Drawing.Size(25, 13);
			this.sizeLabel.TabIndex = 4;
			this.sizeLabel.Text = "size";
			// 
			// flowLayoutPanel3
			// 
			this.flowLayoutPanel3.AutoSize = true;
			this.flowLayoutPanel3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.flowLayoutPanel3.Controls.Add(this.stateLabel);
			this.flowLayoutPanel3.Controls.Add(this.downloadStateLabel);
			this.flowLayoutPanel3.Controls.Add(this.checksumStateLabel);
			this.flowLayoutPanel3.Controls.Add(this.registrationStateLabel);
			this.flowLayoutPanel3.Location = new System.Drawing.Point(3, 27);
			this.flowLayoutPanel3.Name = "flowLayoutPanel3";
			this.flowLayoutPanel3.Size = new System.Drawing.Size(286, 15);
			this.flowLayoutPanel3.TabIndex = 9;
			this.flowLayoutPanel3.Visible = false;
			// 
			// stateLabel
			// 
			this.stateLabel.AutoSize = true;
			this.stateLabel.Location = new System.Drawing.Point(3, 0);
			this.stateLabel.Name = "stateLabel";
			this.stateLabel.Size = new System.Drawing.Size(35, 13);
			this.stateLabel.TabIndex = 0;
			this.stateLabel.Text = "State:";
			// 
			// downloadStateLabel
			// 
			this.downloadStateLabel.AutoSize = true;
			this.downloadStateLabel.Location = new System.Drawing.Point(44, 0);
			this.downloadStateLabel.Name = "downloadStateLabel";
			this.downloadStateLabel.Size = new System.Drawing.Size(80, 13);
			this.downloadStateLabel.TabIndex = 3;
			this.downloadStateLabel.Text = "DownloadState";
			// 
			// checksumStateLabel
			// 
			this.checksumStateLabel.AutoSize = true;
			this.checksumStateLabel.Location = new System.Drawing.Point(130, 0);
			this.checksumStateLabel.Name = "checksumStateLabel";
			this.checksumStateLabel.Size = new System.Drawing.Size(57, 13);
			this.checksumStateLabel.TabIndex = 7;
			this.checksumStateLabel.Text = "Checksum";
			// 
			// registrationStateLabel
			// 
			this.registrationStateLabel.AutoSize = true;
			this.registrationStateLabel.Location = new System.Drawing.Point(193, 0);
			this.registrationStateLabel.Name = "registrationStateLabel";
			this.registrationStateLabel.Size = new System.Drawing.Size(88, 13);
			this.registrationStateLabel.TabIndex = 4;
			this.registrationStateLabel.Text = "RegistrationState";
			// 
			// ProgressPanel
			// 
			this.ProgressPanel.AutoSize = true;
			this.ProgressPanel.Controls.Add(this.downloadProgressBar);
			this.ProgressPanel.Controls.Add(this.pauseButton);
			this.ProgressPanel.Controls.Add(this.removeBox);
			this.ProgressPanel.Location = new System.Drawing.Point(3, 61);
			this.ProgressPanel.Name = "ProgressPanel";
			this.ProgressPanel.Size = new System.Drawing.Size(231, 22);
			this.ProgressPanel.TabIndex = 11;
			// 
			// downloadProgressBar
			// 
			this.downloadProgressBar.Location = new System.Drawing.Point(3, 3);
			this.downloadProgressBar.Name = "downloadProgressBar";
			this.downloadProgressBar.Size = new System.Drawing.Size(181, 15);
			this.downloadProgressBar.Step = 100;
			this.downloadProgressBar.TabIndex = 1;
			// 
			// pauseButton
			// 
			this.pauseButton.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.pauseButton.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pauseButton.Image = MyDownloader.DlsMaps.Properties.Resources.toolStart_Image;
			this.pauseButton.Location = new System.Drawing.Point(190, 3);
			this.pauseButton.Name = "pauseButton";
			this.pauseButton.Size = new System.Drawing.Size(16, 16);
			this.pauseButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pauseButton.TabIndex = 3;
			this.pauseButton.TabStop = false;
			this.pauseButton.Click += new System.EventHandler(this.pauseButton_Click);
			// 
			// removeBox
			// 
			this.removeBox.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.removeBox.Cursor = System.Windows.Forms.Cursors.Hand;
			this.removeBox.Image = MyDownloader.DlsMaps.Properties.Resources.toolRemove_Image;
			this.removeBox.Location = new System.Drawing.Point(212, 3);
			this.removeBox.Name = "removeBox";
			this.removeBox.Size = new System.Drawing.Size(16, 16);
			this.removeBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.removeBox.TabIndex = 4;
			this.removeBox.TabStop = false;
			this.removeBox.Click += new System.EventHandler(this.removeBox_Click);
			// 
			// progressLabel
			// 
			this.progressLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.progressLabel.AutoSize = true;
			this.progressLabel.Location = new System.Drawing.Point(3, 86);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new System.Drawing.Size(286, 13);
			this.progressLabel.TabIndex = 12;
			this.progressLabel.Text = "state";
			// 
			// flowLayoutPanel4
			// 
			this.flowLayoutPanel4.AutoSize = true;
			this.flowLayoutPanel4.Controls.Add(this.downloadButton);
			this.flowLayoutPanel4.Controls.Add(this.registrationButton);
			this.flowLayoutPanel4.Location = new System.Drawing.Point(3, 102);
			this.flowLayoutPanel4.Name = "flowLayoutPanel4";
			this.flowLayoutPanel4.Size = new System.Drawing.Size(232, 29);
			this.flowLayoutPanel4.TabIndex = 10;
			// 
			// registrationButton
			// 
			this.registrationButton.AutoSize = true;
			this.registrationButton.Location = new System.Drawing.Point(154, 3);
			this.registrationButton.Name = "registrationButton";
			this.registrationButton.Size = new System.Drawing.Size(75, 23);
			this.registrationButton.TabIndex = 6;
			this.registrationButton.Text = "Registration";
			this.registrationButton.UseVisualStyleBackColor = true;
			this.registrationButton.Click += new System.EventHandler(this.registrationButton_Click);
			// 
			// checksumLabel
			// 
			this.checksumLabel.AutoSize = true;
			this.checksumLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.checksumLabel.Location = new System.Drawing.Point(3, 45);
			this.checksumLabel.Name = "checksumLabel";
			this.checksumLabel.Size = new System.Drawing.Size(35, 13);
			this.checksumLabel.TabIndex = 13;
			this.checksumLabel.Text = "label1";
			this.checksumLabel.Visible = false;
			// 
			// MapItemUC
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.flowLayoutPanel1);
			this.MinimumSize = new System.Drawing.Size(350, 0);
			this.Name = "MapItemUC";
			this.Size = new System.Drawing.Size(350, 134);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.flowLayoutPanel2.ResumeLayout(false);
			this.flowLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.registeredPictureBox)).EndInit();
			this.flowLayoutPanel3.ResumeLayout(false);
			this.flowLayoutPanel3.PerformLayout();
			this.ProgressPanel.ResumeLayout(false);
			this.ProgressPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pauseButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.removeBox)).EndInit();
			this.flowLayoutPanel4.ResumeLayout(false);
			this.flowLayoutPanel4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
}
}
