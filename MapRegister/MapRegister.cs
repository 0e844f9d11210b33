using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using Microsoft.Win32;

namespace WELNEVEL.NAVIS.MapRegister
{
	/// <summary>
	/// Registers map datasets: each map package is extracted into a folder of its own, and the
	/// folder is recorded in the registry under the map's name.
	/// </summary>
	public class MapRegister
	{
		const string MapsKey = @"Software\WELNEVEL\NAVIS\Maps";
		
		public static void ShowError(string message)
		{
			MessageBox.Show(message, "Map registration", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
		
		public static bool CheckRegistrationExists(string name, out string path)
		{
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(MapsKey))
				path = key == null ? null : key.GetValue(name) as string;
			return path != null;
		}
		
		/// <summary>
		/// The dataset's name is the zip's file name without extension. A zip that fails is shown
		/// as an error and the others go on.
		/// </summary>
		public static void ImportDatasetsForms(string targetFolder, List<string> zipFiles, IWin32Window owner)
		{
			foreach (string zipFile in zipFiles)
			{
				string name = Path.GetFileNameWithoutExtension(zipFile);
				string folder = Path.GetFullPath(Path.Combine(targetFolder, name));
				try
				{
					using (ZipArchive archive = ZipFile.OpenRead(zipFile))
					{
						if (Directory.Exists(folder))
							Directory.Delete(folder, true);
						archive.ExtractToDirectory(folder);
					}
					using (RegistryKey key = Registry.CurrentUser.CreateSubKey(MapsKey))
						key.SetValue(name, folder);
				}
				catch (Exception ex)
				{
					ShowError(ex.Message);
				}
			}
		}
		
		/// <summary>
		/// Deletes the map's folder and its record. False when the map is not registered or the
		/// delete failed.
		/// </summary>
		public static bool DeregisterDatasetForm(string name, IWin32Window owner)
		{
			string folder;
			if (!CheckRegistrationExists(name, out folder))
				return false;
			try
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(MapsKey, true))
					key.DeleteValue(name);
				return true;
			}
			catch (Exception ex)
			{
				ShowError(ex.Message);
				return false;
			}
		}
	}
}
