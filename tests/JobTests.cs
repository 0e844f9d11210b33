/*
 * Drives the example window end to end against the in-memory server: download with a good or a bad
 * checksum, pause and continue, deregistration from the button, removing the downloaded file, and
 * the separate MapRegister program for both actions. Controls are found by name, clicked through
 * Control.OnClick, and WaitFor pumps messages until the window shows the expected state.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MyDownloader.Core;
using MyDownloader.DlsMaps.Properties;
using WELNEVEL.NAVIS.MapRegister;
using Xunit;

namespace Tests
{
	public class JobTests : MapTest
	{
		[Fact]
		public void DownloadWithValidChecksumRegistersTheMap()
		{
			byte[] zip = MakeZip(300000);
			Form form;
			using (var server = new Server())
			{
				server.Files[Name + ".zip"] = zip;
				// A lower-case sum still matches, since the check ignores case.
				form = Show(server.Url + Name + ".zip", Md5(zip).ToLower());
				Click(form, "downloadButton");
				WaitFor(() => Find<Button>(form, "registrationButton").Text == ResourceCore.button_deregistration);
			}
			Assert.Equal(100, Find<ProgressBar>(form, "downloadProgressBar").Value);
			string path;
			Assert.True(MapRegister.CheckRegistrationExists(Name, out path));
			// 300000 is the size of the map.dat entry MakeZip writes, so this checks the extracted
			// content, not just the zip.
			Assert.Equal(300000, new FileInfo(Path.Combine(Settings.Default.MapFolder, Name, "map.dat")).Length);
		}
		
		[Fact]
		public void WrongChecksumShowsInvalidAndDoesNotRegister()
		{
			byte[] zip = MakeZip(1000);
			using (var server = new Server())
			{
				server.Files[Name + ".zip"] = zip;
				// The MD5 of a single zero byte differs from the zip's sum, so the check has to
				// fail.
				Form form = Show(server.Url + Name + ".zip", Md5(new byte[1]));
				Click(form, "downloadButton");
				Label invalid = Find<Label>(form, "checksumLabel");
				WaitFor(() => invalid.Visible);
				Assert.Equal(ResourceCore.label_invalid, invalid.Text);
				Assert.False(Find<Button>(form, "registrationButton").Enabled);
			}
			string path;
			Assert.False(MapRegister.CheckRegistrationExists(Name, out path));
		}
		
		[Fact]
		public void PausedDownloadContinuesToTheWholeFile()
		{
			byte[] zip = MakeZip(400000);
			// 400000 bytes in 8192-byte chunks make 49 chunks; at 20 ms each the transfer takes
			// about a second, leaving time to pause after 10 percent.
			using (var server = new Server { ChunkDelay = 20 })
			{
				server.Files[Name + ".zip"] = zip;
				Form form = Show(server.Url + Name + ".zip", Md5(zip));
				Click(form, "downloadButton");
				WaitFor(() => Find<ProgressBar>(form, "downloadProgressBar").Value > 10);
				Click(form, "pauseButton");
				Assert.EndsWith(ResourceCore.state_paused, Find<Label>(form, "progressLabel").Text);
				// The second click on the same button has to continue the download, since nothing
				// else restarts it before the wait.
				Click(form, "pauseButton");
				WaitFor(() => Find<Button>(form, "registrationButton").Text == ResourceCore.button_deregistration);
				// One range request shows that the second run resumed from the part file instead
				// of starting over.
				Assert.Equal(1, server.RangeRequests);
			}
			Assert.Equal(zip, File.ReadAllBytes(DownloadedFile));
		}
		
		[Fact]
		public void DeregistrationFromTheButtonRemovesTheMap()
		{
			Directory.CreateDirectory(Settings.Default.DownloadFolder);
			File.WriteAllBytes(DownloadedFile, MakeZip(1000));
			MapRegister.ImportDatasetsForms(Settings.Default.MapFolder, new List<string> { DownloadedFile }, null);
			string folder;
			Assert.True(MapRegister.CheckRegistrationExists(Name, out folder));
			// The test never starts a download, so this URL is not fetched; the zip and its
			// registration already exist.
			Form form = Show("http://127.0.0.1:1/" + Name + ".zip", "");
			Button registration = Find<Button>(form, "registrationButton");
			Assert.Equal(ResourceCore.button_deregistration, registration.Text);
			registration.PerformClick();
			WaitFor(() => registration.Text == ResourceCore.button_registration);
			Assert.True(registration.Enabled);
			Assert.False(MapRegister.CheckRegistrationExists(Name, out folder));
			Assert.False(Directory.Exists(Path.Combine(Settings.Default.MapFolder, Name)));
		}
		
		[Fact]
		public void RemovingTheDownloadedFileEnablesDownloadAgain()
		{
			Directory.CreateDirectory(Settings.Default.DownloadFolder);
			File.WriteAllBytes(DownloadedFile, MakeZip(1000));
			Form form = Show("http://127.0.0.1:1/" + Name + ".zip", "");
			Assert.False(Find<Button>(form, "downloadButton").Enabled);
			// The confirmation blocks inside the click, so a WinForms timer, which the dialog's
			// own message loop still runs, answers every other open form with Yes.
			using (var answer = new Timer { Interval = 200 })
			{
				// The confirmation is the one open form besides the window.
				answer.Tick += delegate
				{
					foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
						dialog.DialogResult = DialogResult.Yes;
				};
				answer.Start();
				Click(form, "removeBox");
			}
			Assert.False(File.Exists(DownloadedFile));
			Assert.True(Find<Button>(form, "downloadButton").Enabled);
		}
		
		[Fact]
		public void MapRegisterProgramRegistersThenDeregisters()
		{
			Directory.CreateDirectory(Settings.Default.DownloadFolder);
			File.WriteAllBytes(DownloadedFile, MakeZip(1000));
			// CmdOptions.Instance is shared state; ToString quotes the temp paths, whose folder
			// name contains a space.
			CmdOptions.Instance.Items = new List<string> { DownloadedFile };
			CmdOptions.Instance.TargetPath = Settings.Default.MapFolder;
			CmdOptions.Instance.Action = "registration";
			RunMapRegister();
			string folder;
			Assert.True(MapRegister.CheckRegistrationExists(Name, out folder));
			Assert.True(File.Exists(Path.Combine(folder, "map.dat")));
			
			CmdOptions.Instance.Items = new List<string> { Name };
			CmdOptions.Instance.Action = "deregistration";
			RunMapRegister();
			Assert.False(MapRegister.CheckRegistrationExists(Name, out folder));
			Assert.False(Directory.Exists(Path.Combine(Settings.Default.MapFolder, Name)));
		}
		
		static void RunMapRegister()
		{
			// Runs MapRegister as its own process with the options' ToString as its command line,
			// and "runas" asks the shell to start it elevated; exit code 0 means only that the
			// arguments were accepted, since item errors just show a message box.
			var start = new ProcessStartInfo(typeof(MapRegister).Assembly.Location, CmdOptions.Instance.ToString()) { UseShellExecute = true, Verb = "runas" };
			using (Process process = Process.Start(start))
			{
				if (!process.WaitForExit(60000))
					process.Kill();
				Assert.Equal(0, process.ExitCode);
			}
		}
	}
}
