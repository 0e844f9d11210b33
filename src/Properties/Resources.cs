using System.Drawing;

namespace MyDownloader.DlsMaps.Properties
{
	/// <summary>
	/// The images of the map list, read from the PNG files embedded beside this class. The tool
	/// images are blank placeholders.
	/// </summary>
	internal static class Resources
	{
		internal static Bitmap toolPause_Image { get { return Load("blank"); } }
		internal static Bitmap toolStart_Image { get { return Load("blank"); } }
		internal static Bitmap toolRemove_Image { get { return Load("blank"); } }
		internal static Bitmap circle_red { get { return Load("circle_red"); } }
		internal static Bitmap circle_green { get { return Load("circle_green"); } }
		
		static Bitmap Load(string name)
		{
			return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("MyDownloader.DlsMaps.Properties." + name + ".png"));
		}
	}
}
