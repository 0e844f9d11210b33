/*
 * Holds the English texts of the interface as constants: button and label captions, remove-file
 * prompts, the download state names and the registration state names.
 */
namespace MyDownloader.Core
{
	/// <summary>
	/// The English strings of the user interface.
	/// </summary>
	public static class ResourceCore
	{
		public const string btn_remove = "Remove the downloaded file";
		public const string btn_pause = "Pause";
		public const string btn_continue = "Continue";
		public const string lbl_downloaded = "Downloaded";
		public const string label_checking = "checking the checksum";
		public const string label_invalid = "The checksum of the downloaded file is invalid.";
		public const string button_registration = "Registration";
		public const string button_deregistration = "Deregistration";
		/// <summary>
		/// These carry a {0} placeholder in composite-format style, so they need string.Format with
		/// the file before they are shown.
		/// </summary>
		public const string msg_remove_file = "Remove the file {0}?";
		public const string msg_remove_file_title = "Remove file";
		public const string msg_remove_file_failed = "The file {0} could not be removed.";
		public const string msg_remove_file_failed_title = "Remove file failed";
		
		/// <summary>
		/// One text for each DownloaderState value, picked by
		/// DownloaderStateHelper.GetEnumLocalized.
		/// </summary>
		public const string state_paused = "Paused";
		public const string state_checking = "Checking";
		public const string state_downloading = "Downloading";
		public const string state_moving = "Moving";
		public const string state_completed = "Completed";
		public const string state_ended_with_error = "Ended with error";
		
		/// <summary>
		/// Picked by DlsNgIndexItem.RegistrationMapStateLocal, one for each of its four
		/// registration states; the names keep the enum's spelling.
		/// </summary>
		public const string registration_unavalableZip = "Not registered, the package is not downloaded";
		public const string registration_avalableZip = "Not registered";
		public const string registration_registering = "Registering";
		public const string registration_validRegistred = "Registered";
	}
}
