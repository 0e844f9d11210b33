/*
 * Describes one map package: it builds the download location from the URL with no mirrors,
 * resolves the local zip under the configured download folder, and takes its first download state
 * from whether that zip exists. SetRegistrationMapState and CheckChecksums look at the disk on
 * each call, so their answers follow the file as it is at that moment. Downloader and the state
 * properties are set from outside; SetDownloadMapStateEnumFromDownloaderState reads Downloader, so
 * one must be assigned first.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using MyDownloader.Core;
using MyDownloader.DlsMaps.Properties;

namespace MyDownloader.DlsMaps
{
	/// <summary>
	/// One map package: where it is downloaded from and to, its expected MD5, and the state of its
	/// download, checksum and registration.
	/// </summary>
	public class DlsNgIndexItem
	{
		public enum DownloadMapStateEnum { avalable, downloading, downloaded }
		public enum RegistrationMapStateEnum { unavalableZip, avalableZip, registering, validRegistred }
		public enum ChecksumStateEnum { notChecked, checking, validChecked, invalidChecked }
		
		readonly string md5;
		
		public DlsNgIndexItem(string name, string description, string size, string file, string url, string md5)
		{
			Name = name;
			LocalizedDesc = description;
			Size = size;
			File = file;
			ResourceLocation = ResourceLocation.FromURL(url);
			Mirrors = new ResourceLocation[0];
			this.md5 = md5;
			// Only the presence of the zip is checked here, not its checksum.
			DownloadMapState = System.IO.File.Exists(LocalFile) ? DownloadMapStateEnum.downloaded : DownloadMapStateEnum.avalable;
		}
		
		public string Name { get; private set; }
		public string LocalizedDesc { get; private set; }
		public string Size { get; private set; }
		public string File { get; private set; }
		public ResourceLocation ResourceLocation { get; private set; }
		public ResourceLocation[] Mirrors { get; private set; }
		public Downloader Downloader { get; set; }
		public DownloadMapStateEnum DownloadMapState { get; set; }
		public RegistrationMapStateEnum RegistrationMapState { get; set; }
		public ChecksumStateEnum ChecksumState { get; set; }
		
		public string LocalFile
		{
			// Recomputed on every read, so it follows the current Settings.Default.DownloadFolder.
			get { return Path.GetFullPath(Path.Combine(Settings.Default.DownloadFolder, File)); }
		}
		
		public string RegistrationMapStateLocal
		{
			get
			{
				switch (RegistrationMapState) {
					case RegistrationMapStateEnum.unavalableZip:
						return ResourceCore.registration_unavalableZip;
					case RegistrationMapStateEnum.avalableZip:
						return ResourceCore.registration_avalableZip;
					case RegistrationMapStateEnum.registering:
						return ResourceCore.registration_registering;
					default:
						return ResourceCore.registration_validRegistred;
				}
			}
		}
		
		public void SetRegistrationMapState(bool registered)
		{
			// Registration comes first: a registered map is validRegistred even when its zip is
			// gone.
			if (registered)
				RegistrationMapState = RegistrationMapStateEnum.validRegistred;
			else if (System.IO.File.Exists(LocalFile))
				RegistrationMapState = RegistrationMapStateEnum.avalableZip;
			else
				RegistrationMapState = RegistrationMapStateEnum.unavalableZip;
		}
		
		public void SetDownloadMapStateEnumFromDownloaderState()
		{
			// Every state other than Completed, Paused and EndedWithError included, counts as
			// downloading.
			DownloadMapState = Downloader.State == DownloaderState.Completed ? DownloadMapStateEnum.downloaded : DownloadMapStateEnum.downloading;
		}
		
		public bool CheckChecksums()
		{
			if (!System.IO.File.Exists(LocalFile))
				return false;
			using (MD5 hash = MD5.Create())
			using (FileStream stream = System.IO.File.OpenRead(LocalFile))
			{
				// BitConverter gives dashed upper-case hex such as 0A-1B, which becomes 0A1B; the
				// case-blind compare then accepts an expected sum in either case.
				string actual = BitConverter.ToString(hash.ComputeHash(stream)).Replace("-", "");
				return string.Equals(actual, md5, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
