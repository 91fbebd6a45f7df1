/*
 * A video card supplies a direct URL, a YouTube URL, a Vimeo URL and its experience.
 */
using Targets;
using UI.Cards.Element;
using UI.Cards.Element.Buttons;
using UnityEngine;
using Utilities;

namespace UI.Cards
{
	public interface IVideoCard
	{
		string VideoURL { get; }
		string YoutubeURL { get; }
		string VimeoURL { get; }
		AExperience Experience { get; }
	}
}
