/*
 * Parses the command line into the shared CmdOptions instance, then either deregisters each named
 * map or extracts and registers each zip into the target folder, with errors shown in message
 * boxes.
 */
using System;

namespace WELNEVEL.NAVIS.MapRegister
{
	static class Program
	{
		const string Usage = "Usage: WELNEVEL.NAVIS.MapRegister.exe [--action registration] --target <map folder> <zip file> ...\n"
			+ "   or: WELNEVEL.NAVIS.MapRegister.exe --action deregistration <map name> ...";
		
		[STAThread]
		static int Main(string[] args)
		{
			CmdOptions options = CmdOptions.Instance;
			for (int i = 0; i < args.Length; i++)
			{
				// A flag with nothing after it is kept as an item, like any other argument that is
				// not a flag.
				if (args[i] == "--action" && i + 1 < args.Length)
					options.Action = args[++i];
				else if (args[i] == "--target" && i + 1 < args.Length)
					options.TargetPath = args[++i];
				else
					options.Items.Add(args[i]);
			}
			// Action reads as "registration" for any value but "deregistration", so an unknown
			// action also needs a target.
			if (options.Items.Count == 0 || (options.Action == "registration" && options.TargetPath == null))
			{
				MapRegister.ShowError(Usage);
				return 1;
			}
			if (options.Action == "deregistration")
			{
				foreach (string name in options.Items)
					MapRegister.DeregisterDatasetForm(name, null);
			}
			else
			{
				MapRegister.ImportDatasetsForms(options.TargetPath, options.Items, null);
			}
			return 0;
		}
	}
}
