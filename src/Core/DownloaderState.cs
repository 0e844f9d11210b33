/*
 * Lists the states a download passes through and maps each one to its English display text from
 * ResourceCore.
 */
namespace MyDownloader.Core
{
	public enum DownloaderState
	{
		Paused,
		Checking,
		Downloading,
		Moving,
		Completed,
		EndedWithError
	}
	
	public static class DownloaderStateHelper
	{
		public static string GetEnumLocalized(DownloaderState state)
		{
			switch (state) {
				case DownloaderState.Paused:
					return ResourceCore.state_paused;
				case DownloaderState.Checking:
					return ResourceCore.state_checking;
				case DownloaderState.Downloading:
					return ResourceCore.state_downloading;
				case DownloaderState.Moving:
					return ResourceCore.state_moving;
				case DownloaderState.Completed:
					return ResourceCore.state_completed;
				// Any value not named above, EndedWithError included, shows as the error text.
				default:
					return ResourceCore.state_ended_with_error;
			}
		}
	}
}
