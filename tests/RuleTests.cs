/*
 * Checks rules below the window: the downloader falling back from a failing location to a mirror
 * and ending in error when all of them fail, an item's registration state and checksum following
 * the zip on disk, and deregistration of an unknown map doing nothing.
 */
using System.IO;
using MyDownloader.DlsMaps.Properties;
using MyDownloader.Core;
using MyDownloader.DlsMaps;
using WELNEVEL.NAVIS.MapRegister;
using Xunit;

namespace Tests
{
	public class RuleTests : MapTest
	{
		[Fact]
		public void EngineFallsBackToAMirrorAndEndsInErrorWhenEveryLocationFails()
		{
			byte[] zip = MakeZip(1000);
			using (var server = new Server())
			{
				server.Files["map.zip"] = zip;
				// The first location answers 404, so this download completes from its mirror; the
				// second fails at both and must leave no file at its path. The segments argument
				// of 2 is not used.
				Downloader mirrored = DownloadManager.Instance.Add(ResourceLocation.FromURL(server.Url + "missing.zip"), new[] { ResourceLocation.FromURL(server.Url + "map.zip") }, DownloadedFile, 2, true);
				Downloader failing = DownloadManager.Instance.Add(ResourceLocation.FromURL(server.Url + "missing.zip"), new[] { ResourceLocation.FromURL(server.Url + "gone.zip") }, DownloadedFile + ".2", 2, true);
				WaitFor(() => mirrored.State == DownloaderState.Completed && failing.State == DownloaderState.EndedWithError);
			}
			Assert.Equal(zip, File.ReadAllBytes(DownloadedFile));
			Assert.False(File.Exists(DownloadedFile + ".2"));
		}
		
		[Fact]
		public void RegistrationStateAndChecksumFollowTheDownloadedFile()
		{
			byte[] zip = MakeZip(1000);
			// The expected sum is upper-case here, which the case-blind compare accepts.
			var item = new DlsNgIndexItem(Name, "", "", Name + ".zip", "http://127.0.0.1:1/" + Name + ".zip", Md5(zip).ToUpper());
			item.SetRegistrationMapState(false);
			Assert.Equal(DlsNgIndexItem.RegistrationMapStateEnum.unavalableZip, item.RegistrationMapState);
			Assert.False(item.CheckChecksums());
			
			Directory.CreateDirectory(Settings.Default.DownloadFolder);
			// A 999-byte map.dat gives different content and so a different sum.
			File.WriteAllBytes(DownloadedFile, MakeZip(999));
			Assert.False(item.CheckChecksums());
			File.WriteAllBytes(DownloadedFile, zip);
			Assert.True(item.CheckChecksums());
			item.SetRegistrationMapState(false);
			Assert.Equal(DlsNgIndexItem.RegistrationMapStateEnum.avalableZip, item.RegistrationMapState);
			item.SetRegistrationMapState(true);
			Assert.Equal(DlsNgIndexItem.RegistrationMapStateEnum.validRegistred, item.RegistrationMapState);
		}
		
		[Fact]
		public void AnUnregisteredMapCannotBeDeregistered()
		{
			string path;
			Assert.False(MapRegister.DeregisterDatasetForm(Name, null));
			Assert.False(MapRegister.CheckRegistrationExists(Name, out path));
		}
	}
}
