namespace MyDownloader.Core
{
	/// <summary>
	/// The address of a resource to download.
	/// </summary>
	public class ResourceLocation
	{
		public string URL { get; private set; }
		
		public static ResourceLocation FromURL(string url)
		{
			return new ResourceLocation { URL = url };
		}
	}
}
