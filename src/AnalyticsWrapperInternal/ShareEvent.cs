/*
 * Holds the identifiers given when a share begins, matching the arguments of
 * IAnalyticsApp.TrackShareEventStarted, with the numeric id passed to TrackedEvent. Every field is
 * readonly and set once in the constructor.
 */
namespace AnalyticsWrapperInternal
{
	// A share the user has started, timed until the share sheet reports its end.
	public class ShareEvent : TrackedEvent
	{
		public readonly string shareType;
		public readonly string cardId;
		public readonly string cardUrl;
		public readonly string experienceId;
		public readonly string targetId;
		public readonly string contentId;
		public readonly string projectId;

		public ShareEvent(int id, string shareType, string cardId, string cardUrl, string experienceId, string targetId, string contentId, string projectId) : base(id)
		{
			this.shareType = shareType;
			this.cardId = cardId;
			this.cardUrl = cardUrl;
			this.experienceId = experienceId;
			this.targetId = targetId;
			this.contentId = contentId;
			this.projectId = projectId;
		}

		public override string ToString()
		{
			// Leaves out cardUrl, contentId and projectId.
			return string.Format("[ShareEvent: id={0}, shareType={1}, cardId={2}, experienceId={3}, targetId={4}]", id, shareType, cardId, experienceId, targetId);
		}
	}
}
