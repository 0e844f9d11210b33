/*
 * Gives the tests a fixture base and a local HTTP server. MapTest points the download and map
 * settings at a fresh temp folder for each test, gives the map a unique name, shows the example
 * window, and finds, clicks and waits on its controls; Dispose closes the forms and removes the
 * registry value and the folder. Server answers each request on the thread pool from a background
 * listener loop. Tests run one at a time because they share Settings.Default and the registry key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using MyDownloader.DlsMaps.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// Each test gets its own download and map folders in the settings, and its registry values
	/// and folders are removed afterwards.
	/// </summary>
	public abstract class MapTest : IDisposable
	{
		protected readonly string Root = Path.Combine(Path.GetTempPath(), "map tests " + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// A unique name keeps each test's registry value and map folder apart from those of other
		/// tests.
		/// </summary>
		protected readonly string Name = "map" + Guid.NewGuid().ToString("N");
		protected readonly List<Form> Forms = new List<Form>();
		
		protected MapTest()
		{
			Settings.Default.DownloadFolder = Path.Combine(Root, "Downloads");
			Settings.Default.MapFolder = Path.Combine(Root, "Maps");
		}
		
		protected string DownloadedFile
		{
			get { return Path.Combine(Settings.Default.DownloadFolder, Name + ".zip"); }
		}
		
		public void Dispose()
		{
			foreach (Form form in Forms)
				form.Dispose();
			// Passing false keeps DeleteValue from throwing when the test never registered the
			// map.
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\WELNEVEL\NAVIS\Maps", true))
				if (key != null)
					key.DeleteValue(Name, false);
			if (Directory.Exists(Root))
				Directory.Delete(Root, true);
		}
		
		protected static byte[] MakeZip(int size)
		{
			var content = new byte[size];
			// Seeding with the size gives equal sizes the same map.dat content, while 999 and 1000
			// give different content.
			new Random(size).NextBytes(content);
			using (var stream = new MemoryStream())
			{
				// NoCompression keeps the random content at full size in the zip, so a large
				// map.dat means many chunks to download.
				using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
				using (Stream entry = zip.CreateEntry("map.dat", CompressionLevel.NoCompression).Open())
					entry.Write(content, 0, size);
				// Read only after the archive is disposed, since the zip's central directory is
				// written then.
				return stream.ToArray();
			}
		}
		
		protected static string Md5(byte[] data)
		{
			using (MD5 md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
		}
		
		/// <summary>
		/// Shows the example's window for the given URL and MD5 pairs.
		/// </summary>
		protected Form Show(params string[] args)
		{
			Form form = Example.Program.CreateWindow(args);
			Forms.Add(form);
			form.Show();
			return form;
		}
		
		protected static T Find<T>(Form form, string name) where T : Control
		{
			// Nested controls are searched too; a missing name throws IndexOutOfRangeException.
			return (T)form.Controls.Find(name, true)[0];
		}
		
		protected static void Click(Form form, string name)
		{
			// OnClick is protected, so it is invoked by reflection, which raises Click on any
			// control type.
			typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Find<Control>(form, name), new object[] { EventArgs.Empty });
		}
		
		/// <summary>
		/// Pumps messages until the condition holds.
		/// </summary>
		protected static void WaitFor(Func<bool> condition)
		{
			DateTime until = DateTime.Now.AddSeconds(30);
			while (!condition())
			{
				Assert.True(DateTime.Now < until, "timed out");
				// DoEvents lets the form's timer ticks and other queued messages run on this
				// thread while it waits.
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}
	}
	
	/// <summary>
	/// Serves files from memory on 127.0.0.1, in 8 KB chunks with an optional pause between them,
	/// answering a "bytes=N-" range with 206 and a missing file with 404.
	/// </summary>
	public sealed class Server : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string Url;
		public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
		public int ChunkDelay;
		public int RangeRequests;
		
		public Server()
		{
			// Port 0 lets the system pick a free port, which is read and then released for
			// HttpListener to bind.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}
		
		void Serve()
		{
			try
			{
				while (true)
				{
					HttpListenerContext context = listener.GetContext();
					ThreadPool.QueueUserWorkItem(delegate { Answer(context); });
				}
			}
			catch (Exception)
			{
				// stopped
			}
		}
		
		void Answer(HttpListenerContext context)
		{
			HttpListenerResponse response = context.Response;
			try
			{
				byte[] data;
				if (!Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out data))
				{
					response.StatusCode = 404;
					response.Close();
					return;
				}
				int from = 0;
				string range = context.Request.Headers["Range"];
				if (range != null)
				{
					Interlocked.Increment(ref RangeRequests);
					// Only the open-ended form is parsed: "bytes=163840-" gives from = 163840, and
					// for 400000 bytes the header is "bytes 163840-399999/400000".
					from = int.Parse(range.Substring("bytes=".Length).TrimEnd('-'));
					response.StatusCode = 206;
					response.AddHeader("Content-Range", "bytes " + from + "-" + (data.Length - 1) + "/" + data.Length);
				}
				response.ContentLength64 = data.Length - from;
				for (int i = from; i < data.Length; i += 8192)
				{
					response.OutputStream.Write(data, i, Math.Min(8192, data.Length - i));
					Thread.Sleep(ChunkDelay);
				}
				response.Close();
			}
			catch (Exception)
			{
				// the client went away, as a paused download does
			}
		}
		
		public void Dispose()
		{
			// Closing the listener makes GetContext throw, which ends the Serve loop.
			listener.Close();
		}
	}
}
