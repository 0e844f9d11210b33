using System.Collections.Generic;
using System.Linq;

namespace WELNEVEL.NAVIS.MapRegister
{
	/// <summary>
	/// The command line of the program: --action registration|deregistration, --target with the
	/// folder the maps go to, then the items (zip files to register, or names to deregister).
	/// </summary>
	public class CmdOptions
	{
		public static readonly CmdOptions Instance = new CmdOptions();
		
		string action;
		
		public CmdOptions()
		{
			Items = new List<string>();
		}
		
		public List<string> Items { get; set; }
		public string TargetPath { get; set; }
		
		public string Action
		{
			get { return action == "deregistration" ? action : "registration"; }
			set { action = value; }
		}
		
		public override string ToString()
		{
			var parts = new List<string> { "--action", Action };
			if (!string.IsNullOrEmpty(TargetPath))
			{
				parts.Add("--target");
				parts.Add(TargetPath);
			}
			parts.AddRange(Items);
			return string.Join(" ", parts.Select(p => p.Contains(" ") ? "\"" + p + "\"" : p));
		}
	}
}
