using System.Collections.Generic;

namespace MyDownloader.Core
{
	/// <summary>
	/// Keeps the downloads that were added and not removed.
	/// </summary>
	public class DownloadManager
	{
		public static readonly DownloadManager Instance = new DownloadManager();
		
		readonly List<Downloader> downloads = new List<Downloader>();
		
		/// <summary>
		/// The whole file comes in one stream, so segments is not used.
		/// </summary>
		public Downloader Add(ResourceLocation location, ResourceLocation[] mirrors, string localFile, int segments, bool autoStart)
		{
			var downloader = new Downloader(location, mirrors, localFile);
			lock (downloads)
				downloads.Add(downloader);
			if (autoStart)
				downloader.Start();
			return downloader;
		}
		
		public void RemoveDownload(Downloader downloader)
		{
			lock (downloads)
				downloads.Remove(downloader);
		}
	}
}
