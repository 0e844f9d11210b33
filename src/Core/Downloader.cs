using System;
using System.IO;
using System.Net;
using System.Threading;

namespace MyDownloader.Core
{
	/// <summary>
	/// Fetches one file on a background thread into a part file beside it, trying the mirrors in
	/// turn when the location fails, and resuming after Pause with a range request.
	/// </summary>
	public class Downloader
	{
		readonly object sync = new object();
		readonly ResourceLocation[] locations;
		readonly string localFile;
		DownloaderState state = DownloaderState.Paused;
		long received;
		long length = -1;
		// Start and Pause both change run, so a thread of an earlier run stops and changes nothing.
		int run;
		Thread worker;
		WebRequest request;
		
		public event EventHandler StateChanged;
		
		public Downloader(ResourceLocation location, ResourceLocation[] mirrors, string localFile)
		{
			locations = new ResourceLocation[mirrors.Length + 1];
			locations[0] = location;
			mirrors.CopyTo(locations, 1);
			this.localFile = localFile;
		}
		
		public DownloaderState State
		{
			get { return state; }
		}
		
		public double Progress
		{
			get
			{
				lock (sync)
				{
					if (state == DownloaderState.Completed)
						return 100;
					return length > 0 ? 100.0 * received / length : 0;
				}
			}
		}
		
		public void Start()
		{
			lock (sync)
			{
				if (state != DownloaderState.Paused && state != DownloaderState.EndedWithError)
					return;
				int myRun = ++run;
				Thread previous = worker;
				worker = new Thread(() => Run(myRun, previous));
				worker.IsBackground = true;
				worker.Start();
			}
		}
		
		public void Pause()
		{
			WebRequest current;
			lock (sync)
			{
				if (state != DownloaderState.Checking && state != DownloaderState.Downloading)
					return;
				run++;
				state = DownloaderState.Paused;
				current = request;
			}
			if (current != null)
				current.Abort();
			OnStateChanged();
		}
		
		void Run(int myRun, Thread previous)
		{
			// The part file stays with the thread of the earlier run until that thread has ended.
			if (previous != null)
				previous.Join();
			string partFile = localFile + ".part";
			foreach (ResourceLocation location in locations)
			{
				if (!SetState(myRun, DownloaderState.Checking))
					return;
				try
				{
					Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localFile)));
					if (!Fetch(myRun, location, partFile) || !SetState(myRun, DownloaderState.Moving))
						return;
					File.Delete(localFile);
					File.Move(partFile, localFile);
					SetState(myRun, DownloaderState.Completed);
					return;
				}
				catch (Exception)
				{
					// This location failed or the transfer was aborted by Pause: the next one is
					// tried while this run is still current.
				}
			}
			SetState(myRun, DownloaderState.EndedWithError);
		}
		
		/// <summary>
		/// Returns false when the run was paused before the whole file arrived.
		/// </summary>
		bool Fetch(int myRun, ResourceLocation location, string partFile)
		{
			long offset = File.Exists(partFile) ? new FileInfo(partFile).Length : 0;
			WebRequest current = WebRequest.Create(location.URL);
			var http = current as HttpWebRequest;
			if (http != null && offset > 0)
				http.AddRange(offset);
			lock (sync)
			{
				if (run != myRun)
					return false;
				request = current;
			}
			using (WebResponse response = current.GetResponse())
			{
				var httpResponse = response as HttpWebResponse;
				if (httpResponse == null || httpResponse.StatusCode != HttpStatusCode.PartialContent)
					offset = 0;
				lock (sync)
				{
					received = offset;
					length = response.ContentLength < 0 ? -1 : offset + response.ContentLength;
				}
				if (!SetState(myRun, DownloaderState.Downloading))
					return false;
				using (Stream input = response.GetResponseStream())
				using (var output = new FileStream(partFile, offset > 0 ? FileMode.Append : FileMode.Create))
				{
					var buffer = new byte[8192];
					int count;
					while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
					{
						output.Write(buffer, 0, count);
						lock (sync)
						{
							if (run != myRun)
								return false;
							received += count;
						}
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Changes the state while myRun is the current run, and raises StateChanged outside the
		/// lock, since its handlers call back into this downloader.
		/// </summary>
		bool SetState(int myRun, DownloaderState newState)
		{
			lock (sync)
			{
				if (run != myRun)
					return false;
				state = newState;
			}
			OnStateChanged();
			return true;
		}
		
		void OnStateChanged()
		{
			EventHandler handler = StateChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}
	}
}
