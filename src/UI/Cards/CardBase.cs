using Newtonsoft.Json;

namespace UI.Cards
{
	/// <summary>
	/// One card of the app's card stream (IOManager.GetCardStream, IOManager.DownloadCard), as its JSON
	/// holds it: {"$type": ..., "id": 12, "title": "...", "url": "...", "experience": {"$type": ..., ...}}.
	/// The experience is the one the card opens; it may be absent. Cards are the same card when their
	/// IDs are equal, so a card downloaded again or read back from the favourites is found in a column.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class CardBase
	{
		[JsonProperty]
		private int id;

		[JsonProperty]
		private string title;

		[JsonProperty]
		private string url;

		[JsonProperty]
		private AExperience experience;

		public int ID
		{
			get { return id; }
		}

		public string Title
		{
			get { return title; }
		}

		public string URL
		{
			get { return url; }
		}

		public AExperience Experience
		{
			get { return experience; }
		}

		public override bool Equals(object obj)
		{
			CardBase that = obj as CardBase;
			return that != null && that.id == id;
		}

		public override int GetHashCode()
		{
			return id;
		}
	}
}
