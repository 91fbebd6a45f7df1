using Newtonsoft.Json;

namespace Targets.Chapters.Data
{
	/// <summary>
	/// One chapter of a target, read from the target's JSON: the keys of the experiences it shows,
	/// looked up in Target.Experiences.
	/// </summary>
	public class ChapterData
	{
		public string[] experienceKeys = new string[0];

		/// <summary>
		/// The backend's cards (IOManager.DownloadCard) of the chapter's experiences, in the AR menu's
		/// experience column while the chapter is shown.
		/// </summary>
		public int[] cardIDs = new int[0];

		/// <summary>
		/// Set by the ChapterController once every file the chapter's experiences need is in the
		/// cache; never read from JSON.
		/// </summary>
		[JsonIgnore]
		public bool hasDownloadedAllNeededFiles;
	}
}
