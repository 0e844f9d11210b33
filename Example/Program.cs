using System;
using System.IO;
using System.Windows.Forms;

using MyDownloader.DlsMaps;
using MyDownloader.DlsMaps.UI;
using WELNEVEL.NAVIS.MapRegister;

namespace Example
{
	/// <summary>
	/// Shows one map entry for each URL and MD5 pair given, and does the host's part: the items,
	/// their registration state and the shared refresh timer.
	/// </summary>
	public static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length == 0 || args.Length % 2 != 0)
			{
				Console.WriteLine("Usage: Example.exe <url> <md5> [<url> <md5> ...]");
				return 1;
			}
			Application.Run(CreateWindow(args));
			return 0;
		}
		
		public static Form CreateWindow(string[] args)
		{
			var form = new Form { Text = "Maps", Width = 420, Height = 400 };
			var list = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
			var timer = new Timer();
			for (int i = 0; i < args.Length; i += 2)
			{
				string file = Path.GetFileName(new Uri(args[i]).LocalPath);
				string name = Path.GetFileNameWithoutExtension(file);
				var item = new DlsNgIndexItem(name, args[i], "", file, args[i], args[i + 1]);
				string path;
				item.SetRegistrationMapState(MapRegister.CheckRegistrationExists(name, out path));
				list.Controls.Add(new MapItemUC(item, timer));
			}
			form.Controls.Add(list);
			form.Disposed += delegate { timer.Dispose(); };
			timer.Start();
			return form;
		}
	}
}
