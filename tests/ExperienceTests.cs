using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = ApplicationManager.ApplicationState;

// A target's chapters, from its JSON on the backend stand-in, presented as the cloud path presents a found target:
// the booted app downloads the target (IOManager.DownloadTarget), inits it on the page's object and activates it
// (VWSTargetData, TargetManager); the chapter controller downloads, creates and activates its experiences.
public class ExperienceTests : IDisposable
{
	readonly Backend backend = new Backend();

	public ExperienceTests()
	{
		AppScene.Prepare(backend.Port);
		ApplicationManager app = AppScene.Create(true);
		Assert.True(EngineLoop.RunUntil(() => app.State == State.Menu, 15f));
		app.ChangeState(State.AR);
		EngineLoop.RunFrames(2);
	}

	public void Dispose()
	{
		AppScene.End();
		backend.Dispose();
	}

	static Target Present(string id)
	{
		Target target = null;
		string error = null;
		IOManager.DownloadTarget(id, (t, url, e) => { target = t; error = e; });
		Assert.True(EngineLoop.RunUntil(() => target != null || error != null, 10f));
		Assert.Null(error);
		Assert.Equal(1, target.Init(new GameObject(id), typeof(VWSTargetData), new Vector2(200, 150)));
		AnalyticsReporter analytics = ApplicationManager.Instance.AnalyticsReporter;
		target.RegisterWithAnalytics(analytics, analytics, analytics, analytics, analytics);
		target.Activate(null);
		return target;
	}

	// What the app sent to the backend's analytics, as the backend kept it.
	string Sent()
	{
		string kept = Path.Combine(Path.GetDirectoryName(backend.Data), "received", "analytics");
		return Directory.Exists(kept) ? string.Concat(Directory.GetFiles(kept).Select(File.ReadAllText)) : string.Empty;
	}

	static bool Logged(string line)
	{
		return AppScene.Log.ToString().Contains(line);
	}

	[Fact]
	public void YouTubeAndVimeoAreHandedToTheDevice()
	{
		Present("exp_online");
		Assert.True(EngineLoop.RunUntil(() => Logged("Device: Vimeo video: 4242"), 5f), AppScene.Log.ToString());
		Assert.True(Logged("Device: YouTube video: exp_clip"));

		// Built from an id and a URL, each is presented under the id given.
		foreach (AExperience built in new AExperience[] { new YouTubeExperience("built_youtube", "https://youtu.be/b"), new VimeoExperience("built_vimeo", "https://vimeo.com/7") })
		{
			built.SetTargetValues(Vector2.one, new GameObject("built"), default(AnalyticsDefaultExperienceParameters), null, null, null, null, null);
			built.PrepareToActivate((experience, created) => { });
			built.Activate(Targets.ExperienceLocation.Target);
		}
		Assert.True(Logged("from experience \"built_youtube\""), AppScene.Log.ToString());
		Assert.True(Logged("from experience \"built_vimeo\""));
	}

	[Fact]
	public void AnARBundleIsDownloadedUnpackedAndPlacedOnTheTarget()
	{
		Target target = Present("exp_ar");
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["dragon"].gameObject != null, 10f), AppScene.Log.ToString());
		GameObject dragon = target.Experiences["dragon"].gameObject;
		Assert.Same(target.TargetGameObject.transform, dragon.transform.parent);
		Assert.True(dragon.activeInHierarchy);
		Assert.Equal("Dragon", dragon.name);
		Assert.NotNull(dragon.transform.Find("Body").GetComponent<MeshRenderer>());
		Assert.Equal(new Vector3(2, 2, 2), dragon.transform.localScale);
		Assert.Equal(1, backend.Count("GET /content/exp/dragon.bundle"));
	}

	[Fact]
	public void AnAudioExperiencePlaysToItsEndAndReportsIt()
	{
		Target target = Present("exp_audio");
		Assert.True(EngineLoop.RunUntil(() => Sent().Contains("\"audio_played\""), 15f), AppScene.Log.ToString());
		Assert.Contains("\"experience_id\": \"exp_audio_song\"", Sent());
		Assert.Contains("\"reason_stopped\": \"ReachedEnd\"", Sent());
		Assert.Contains("\"percent_played\": 100.0", Sent());
		Assert.Contains("\"duration\": 1,", Sent());
	}

	// Losing the target pauses the audio and counts the loss; found again it plays, and its report has the loss.
	[Fact]
	public void AudioPlayedAcrossATargetLossReportsTheLoss()
	{
		Target target = Present("exp_audio");
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["song"].gameObject != null, 10f));
		MediaPlayer song = target.Experiences["song"].gameObject.GetComponent<MediaPlayer>();
		Assert.True(EngineLoop.RunUntil(() => song.GetState() == AVideoPlayerHelper.MediaState.PLAYING, 5f));

		target.Deactivate();
		Assert.Equal(AVideoPlayerHelper.MediaState.PAUSED, song.GetState());
		target.Activate(null);
		Assert.True(EngineLoop.RunUntil(() => Sent().Contains("\"audio_played\""), 15f));
		Assert.Contains("\"target_loss_count\": 1,", Sent());
	}

	// One medium stays loaded (MediaPlayerManager): the next chapter's audio unloads the paused one of the chapter
	// left, which is loaded again when the user goes back to it.
	[Fact]
	public void GoingBackToAChapterReloadsItsAudio()
	{
		Target target = Present("exp_audio");
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["song"].gameObject != null, 10f));
		MediaPlayer song = target.Experiences["song"].gameObject.GetComponent<MediaPlayer>();
		Assert.True(EngineLoop.RunUntil(() => song.GetState() == AVideoPlayerHelper.MediaState.PLAYING, 5f));

		target.ChangeChapterIndex(1);
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["echo"].gameObject != null, 10f));
		MediaPlayer echo = target.Experiences["echo"].gameObject.GetComponent<MediaPlayer>();
		Assert.True(EngineLoop.RunUntil(() => echo.GetState() == AVideoPlayerHelper.MediaState.PLAYING, 5f));
		Assert.Equal(AVideoPlayerHelper.MediaState.ERROR, song.GetState());

		target.Back();
		Assert.True(EngineLoop.RunUntil(() => song.GetState() == AVideoPlayerHelper.MediaState.PLAYING, 5f));
		Assert.Equal(AVideoPlayerHelper.MediaState.ERROR, echo.GetState());
	}

	// The media menu (VideoPlayerInternal.Menu) on the media experience src has (audio; no video experience is
	// in src): a touch pauses and goes on, the end shows the end menu, whose Replay plays again and Exit closes.
	[Fact]
	public void TheMediaMenuPausesReplaysAndExits()
	{
		Target target = Present("exp_audio");
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["song"].gameObject != null, 10f));
		GameObject player = target.Experiences["song"].gameObject;
		MediaPlayer media = player.GetComponent<MediaPlayer>();
		GameObject endMenu = player.transform.Find("End Menu").gameObject;
		Func<AVideoPlayerHelper.MediaState, bool> reaches = state => EngineLoop.RunUntil(() => media.GetState() == state, 5f);
		Assert.True(reaches(AVideoPlayerHelper.MediaState.PLAYING));

		Assert.True(UICamera.Click(player));
		Assert.Equal(AVideoPlayerHelper.MediaState.PAUSED, media.GetState());
		Assert.True(UICamera.Click(player));
		Assert.True(reaches(AVideoPlayerHelper.MediaState.PLAYING));
		Assert.False(endMenu.activeSelf);

		Assert.True(reaches(AVideoPlayerHelper.MediaState.REACHED_END));
		EngineLoop.RunFrames(1);
		Assert.True(endMenu.activeSelf);
		Assert.True(UICamera.Click(endMenu.transform.Find("Replay").gameObject));
		Assert.True(reaches(AVideoPlayerHelper.MediaState.PLAYING));
		Assert.False(endMenu.activeSelf);

		Assert.True(EngineLoop.RunUntil(() => endMenu.activeSelf, 5f));
		Assert.True(UICamera.Click(endMenu.transform.Find("Exit").gameObject));
		Assert.False(player.activeSelf);
	}

	// End options that act from inside the player's own update: Redirect goes to the next chapter, whose Replay plays
	// its clip again; the frames go on.
	[Fact]
	public void AClipEndingInRedirectOrReplayGoesOn()
	{
		Target target = Present("exp_audio_ends");
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["loop"].gameObject != null, 15f), AppScene.Log.ToString());
		MediaPlayer loop = target.Experiences["loop"].gameObject.GetComponent<MediaPlayer>();
		Assert.True(EngineLoop.RunUntil(() => loop.GetState() == AVideoPlayerHelper.MediaState.PLAYING, 5f));
		Assert.True(EngineLoop.RunUntil(() => Sent().Contains("\"exp_audio_loop\""), 15f), AppScene.Log.ToString());
		Assert.True(EngineLoop.RunUntil(() => loop.GetState() == AVideoPlayerHelper.MediaState.PLAYING, 5f));
		// The clip that redirected is reported once: at its end, not again as its chapter ends.
		Assert.Single(Sent().Split(new[] { "\"event\": " }, StringSplitOptions.None), e => e.StartsWith("\"audio_played\"") && e.Contains("\"exp_audio_once\""));
	}

	// The image redirects to the chapter of the launch button, which opens its page on the device.
	[Fact]
	public void TouchingAnImageOrALaunchButtonRedirects()
	{
		Target target = Present("exp_buttons");
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["image"].gameObject != null, 10f), AppScene.Log.ToString());
		GameObject image = target.Experiences["image"].gameObject;
		Assert.True(image.activeInHierarchy);
		Assert.NotNull(image.GetComponent<MeshRenderer>().sharedMaterial.mainTexture);

		Assert.True(UICamera.Click(image));
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["button"].gameObject != null, 10f));
		Assert.Equal(1, target.CurrentChapter);
		Assert.False(image.activeSelf);
		Assert.True(UICamera.Click(target.Experiences["button"].gameObject));
		Assert.True(Logged("Device: Web page: http://127.0.0.1:" + backend.Port + "/more"), AppScene.Log.ToString());
	}

	// The crayon is a locked one of the shipped configuration's manifest.
	[Fact]
	public void AColourUnlockUnlocksTheCrayonAndLogsIt()
	{
		MagicCrayonColor crayon = EvmevanManager.Instance.Manifest.MagicCrayons.Single(c => c.ItemID == "GlitterCrayon");
		Assert.False(crayon.IsUnlocked);
		Target target = Present("exp_crayon");
		Assert.True(EngineLoop.RunUntil(() => Sent().Contains("\"crayon_unlock\""), 10f), AppScene.Log.ToString());
		Assert.Equal("CrayonUnlock", target.TargetGameObject.tag);
		Assert.True(crayon.IsUnlocked);

		target.Deactivate();
		target.Activate(null);
		Assert.True(EngineLoop.RunUntil(() => Sent().Contains("\"crayon_already_unlocked\""), 10f));
	}

	// The bundle's Animation holds three clips; the target steps through two of them, looping. A press plays the next
	// step; a drag back plays backward four times as fast (the controller names its states by position).
	[Fact]
	public void TouchesStepTheSlideShowsClips()
	{
		Target target = Present("exp_slides");
		Assert.True(EngineLoop.RunUntil(() => target.Experiences["slides"].gameObject != null, 10f), AppScene.Log.ToString());
		GameObject slides = target.Experiences["slides"].gameObject;
		Animation animation = slides.GetComponent<Animation>();
		Func<int, string> press = frames =>
		{
			Assert.True(UICamera.Click(slides));
			EngineLoop.RunFrames(frames);
			return animation.clip.name;
		};
		Assert.Equal("one", press(40));
		Assert.Equal("two", press(40));
		Assert.Equal("one", press(10));

		Assert.True(UICamera.Drag(slides, new Vector2(-40f, 0f)));
		EngineLoop.RunFrames(3);
		Assert.InRange(animation["0"].time, -0.1f, -0.01f);
		Assert.True(UICamera.Drag(slides, new Vector2(-40f, 0f)));
		EngineLoop.RunFrames(3);
		Assert.Equal("two", animation.clip.name);
		Assert.Equal(0.6f, animation["1"].time, 3);

		// Disabled on its second clip, a controller reads as disabled until it is enabled again.
		GameObject other = new GameObject("Other Slides", typeof(Animation));
		var controller = new Experience.SlideShow.AnimationController(other.animation, new[] { new AnimationClip(), new AnimationClip() }, false, false);
		other.animation["0"].time = 1f;
		controller.Change();
		controller.enabled = false;
		Assert.False(controller.enabled);
		controller.enabled = true;
		Assert.True(controller.enabled);
	}
}
