using System.Text.RegularExpressions;
using GlobalDataKeys;

namespace Utilities
{
	// Web pages and videos shown by the device over the app, through the native plugin.
	public static class Presentations
	{
		// The id the device reports back when a presentation closes; no outside event is tracked for them.
		private const int NO_VIEW_ID = -1;

		private static readonly Regex YOUTUBE_ID = new Regex(@"(?:youtu\.be/|[?&]v=|/embed/|/v/)([A-Za-z0-9_-]+)");

		private static readonly Regex VIMEO_ID = new Regex(@"vimeo\.com/(?:.*/)?([0-9]+)");

		public static void PresentWebPage(string url)
		{
			PresentWebPage(url, string.Empty, ShareType.NONE);
		}

		public static void PresentWebPage(string url, string shareMessage, ShareType shareTypes)
		{
			PluginFactory.UtilityPlugins.PresentWebPage(url, shareMessage, shareTypes, true, NO_VIEW_ID);
		}

		// From an experience: the ids say which content opened the page.
		public static void PresentWebPage(string url, string shareMessage, ShareType shareTypes, bool showControls, string experienceId, string targetId, string projectId, string contentId)
		{
			Log.Debug(string.Format("Presentations: PresentWebPage: \"{0}\" from experience \"{1}\" (target \"{2}\", project \"{3}\", content \"{4}\").", url, experienceId, targetId, projectId, contentId));
			PluginFactory.UtilityPlugins.PresentWebPage(url, shareMessage, shareTypes, showControls, NO_VIEW_ID);
		}

		// The video's id is taken from its page URL (watch?v=, youtu.be/, embed/); a bare id is passed on.
		public static void PresentYoutubeWithURL(string url, string experienceId, string targetId, string projectId, string contentId)
		{
			Log.Debug(string.Format("Presentations: PresentYoutubeWithURL: \"{0}\" from experience \"{1}\" (target \"{2}\", project \"{3}\", content \"{4}\").", url, experienceId, targetId, projectId, contentId));
			PluginFactory.UtilityPlugins.PresentYoutube(VideoID(YOUTUBE_ID, url), NO_VIEW_ID);
		}

		// The video's id is the number in its page URL (vimeo.com/123, player.vimeo.com/video/123).
		public static void PresentVimeoWithURL(string url, string experienceId, string targetId, string projectId, string contentId)
		{
			Log.Debug(string.Format("Presentations: PresentVimeoWithURL: \"{0}\" from experience \"{1}\" (target \"{2}\", project \"{3}\", content \"{4}\").", url, experienceId, targetId, projectId, contentId));
			PluginFactory.UtilityPlugins.PresentVimeo(VideoID(VIMEO_ID, url), NO_VIEW_ID);
		}

		private static string VideoID(Regex pattern, string url)
		{
			Match match = pattern.Match(url);
			return match.Success ? match.Groups[1].Value : url;
		}
	}
}
