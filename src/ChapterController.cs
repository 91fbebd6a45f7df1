using System;
using System.Collections.Generic;
using Targets;
using Targets.Chapters;
using Targets.Chapters.Data;
using Targets.Chapters.Transitions;
using TrackingEffects;
using UI.Cards;
using UI.Cards.Columns;
using Utilities;

/// <summary>
/// Shows the chapters of one target, one at a time: downloads the files a chapter's experiences
/// need, creates those experiences and activates them on the target, deactivating the ones of the
/// chapter before. Tells the tracking effects each phase, keeps the chapters gone through for Back,
/// puts the shown chapter's cards in the AR menu, and raises OnChangeChaptersStart/Finished with the
/// chapter left and the chapter shown.
/// </summary>
public class ChapterController : IChapterChanger
{
	private readonly IChapterData target;

	/// <summary>
	/// Chapters left through GotoChapterIndex, most recent on top.
	/// </summary>
	private readonly Stack<int> history = new Stack<int>();

	/// <summary>
	/// Download requests in flight per chapter, with the callers waiting on each.
	/// </summary>
	private readonly Dictionary<int, IORequestsHandler> downloads = new Dictionary<int, IORequestsHandler>();
	private readonly Dictionary<int, List<Action<bool>>> downloadWaiters = new Dictionary<int, List<Action<bool>>>();

	private readonly List<ITransitionable> activeExperiences = new List<ITransitionable>();

	/// <summary>
	/// The chapters' cards downloaded so far, by ID.
	/// </summary>
	private readonly Dictionary<int, CardBase> cards = new Dictionary<int, CardBase>();

	/// <summary>
	/// The chapter whose experiences are active, NULL_CHAPTER when none.
	/// </summary>
	private int presentedIndex = Target.NULL_CHAPTER;

	/// <summary>
	/// Bumped by every change, deactivation and reset, so that the downloads and creations of a
	/// change overtaken by another are dropped when they come back.
	/// </summary>
	private int changeCount;

	/// <summary>
	/// True from PresentCurrentChapter until Deactivate or Reset: the target is on screen.
	/// </summary>
	private bool presenting;

	public ITrackingEffectsCallbacks effectsCallbacks;

	public event Action<int, int> OnChangeChaptersStart = delegate { };
	public event Action<int, int> OnChangeChaptersFinished = delegate { };

	public ChapterController(Target target)
	{
		this.target = target;
	}

	/// <summary>
	/// The chapter shown, or to be shown when the target is next presented.
	/// </summary>
	public int index { get; private set; }

	public bool canGoBack
	{
		get { return history.Count > 0; }
	}

	/// <summary>
	/// Shows the current chapter on the target (found again, or first found), then fetches the
	/// files of every other chapter behind it.
	/// </summary>
	public void PresentCurrentChapter()
	{
		presenting = true;
		ChangeTo(index);
		BeginDownloading();
	}

	public void GotoChapterIndex(int chapterIndex)
	{
		ChapterData[] chapters = target.Chapters;
		if (chapters == null || chapterIndex < 0 || chapterIndex >= chapters.Length)
		{
			Log.Error(string.Format("ChapterController: GotoChapterIndex: The index {0} is out of the {1} chapters.", chapterIndex, chapters == null ? 0 : chapters.Length));
			return;
		}

		// Asking for the chapter already shown, or already on its way, changes nothing.
		if (chapterIndex == index)
		{
			return;
		}

		history.Push(index);
		index = chapterIndex;
		if (presenting)
		{
			ChangeTo(chapterIndex);
		}
	}

	/// <summary>
	/// Returns to the chapter left most recently; does nothing with no history.
	/// </summary>
	public void Back()
	{
		if (!canGoBack)
		{
			Log.Warning("ChapterController: Back: There is no chapter to go back to.");
			return;
		}

		index = history.Pop();
		if (presenting)
		{
			ChangeTo(index);
		}
	}

	/// <summary>
	/// Fetches the files of every chapter not downloaded yet, in chapter order, without showing
	/// any.
	/// </summary>
	public void BeginDownloading()
	{
		ChapterData[] chapters = target.Chapters;
		if (chapters == null)
		{
			return;
		}
		for (int i = 0; i < chapters.Length; i++)
		{
			DownloadChapter(i, null);
		}
	}

	/// <summary>
	/// The target was lost: its experiences are deactivated and a change on its way is dropped.
	/// The chapter index and the history are kept for when it is found again.
	/// </summary>
	public void Deactivate()
	{
		presenting = false;
		changeCount++;
		DeactivateExperiences(AExperience.DeactivationReason.TargetTrackingLost);

		if (effectsCallbacks != null)
		{
			effectsCallbacks.TargetIsDeActive(target);
		}
	}

	/// <summary>
	/// Back to the first chapter with no history and no downloads running. The experiences are
	/// the target's to destroy.
	/// </summary>
	public void Reset()
	{
		presenting = false;
		changeCount++;
		activeExperiences.Clear();
		ShowCards(presentedIndex, false);
		presentedIndex = Target.NULL_CHAPTER;
		history.Clear();
		index = 0;
		effectsCallbacks = null;

		List<IORequestsHandler> running = new List<IORequestsHandler>(downloads.Values);
		downloads.Clear();
		downloadWaiters.Clear();
		foreach (IORequestsHandler request in running)
		{
			if (request != null)
			{
				request.Cancel();
			}
		}
	}

	/// <summary>
	/// Deactivates the chapter shown, then downloads, creates and activates the destination.
	/// </summary>
	private void ChangeTo(int destination)
	{
		ChapterData[] chapters = target.Chapters;
		if (chapters == null || destination < 0 || destination >= chapters.Length || chapters[destination] == null)
		{
			Log.Error(string.Format("ChapterController: ChangeTo: There is no chapter {0} to present.", destination));
			return;
		}

		int origin = presentedIndex;
		int change = ++changeCount;
		OnChangeChaptersStart(origin, destination);
		DeactivateExperiences(AExperience.DeactivationReason.EndChapter);

		// Every change, a downloaded chapter's too, runs the effect's phases: the download phase makes
		// it (or takes the scanning one onto the target), the decompress phase shows the chapter change
		// until the experiences appear. The end of a download ends it, so only a failed one is told.
		if (effectsCallbacks != null)
		{
			effectsCallbacks.ChapterStartedDownloading(target);
		}
		DownloadChapter(destination, (downloaded) =>
		{
			if (change != changeCount)
			{
				return;
			}
			if (!downloaded)
			{
				if (effectsCallbacks != null)
				{
					effectsCallbacks.ChapterIsDoneDownloading(target);
				}
				Log.Error(string.Format("ChapterController: ChangeTo: The files of chapter {0} of \"{1}\" could not be downloaded.", destination, target.TargetGameObject != null ? target.TargetGameObject.name : null));
				return;
			}
			CreateExperiences(origin, destination, change);
		});
	}

	/// <summary>
	/// Creates every experience of the chapter and activates them together once the last one is
	/// ready; a missing key is skipped.
	/// </summary>
	private void CreateExperiences(int origin, int destination, int change)
	{
		if (effectsCallbacks != null)
		{
			effectsCallbacks.ChapterStartedDecompressing();
		}

		List<ITransitionable> experiences = new List<ITransitionable>();
		foreach (string key in target.Chapters[destination].experienceKeys)
		{
			AExperience experience;
			if (target.Experiences.TryGetValue(key, out experience) && experience != null)
			{
				target.InitExperienceAnalytics(experience);
				experiences.Add(experience);
			}
			else
			{
				Log.Warning(string.Format("ChapterController: CreateExperiences: Chapter {0} names the experience \"{1}\", which the target does not have.", destination, key));
			}
		}

		int waiting = experiences.Count + 1;
		Action<ITransitionable, UnityEngine.GameObject> prepared = (experience, experienceObject) =>
		{
			if (--waiting > 0 || change != changeCount)
			{
				return;
			}
			if (effectsCallbacks != null)
			{
				effectsCallbacks.ChapterDoneDecompressing();
			}
			foreach (ITransitionable ready in experiences)
			{
				ready.Activate(ExperienceLocation.Target);
				activeExperiences.Add(ready);
			}
			presentedIndex = destination;
			ShowCards(destination, true);
			OnChangeChaptersFinished(origin, destination);
		};

		foreach (ITransitionable experience in experiences)
		{
			experience.PrepareToActivate(prepared);
		}
		// Counts itself, so a chapter with no experiences finishes here.
		prepared(null, null);
	}

	private void DeactivateExperiences(AExperience.DeactivationReason reason)
	{
		foreach (ITransitionable experience in activeExperiences)
		{
			experience.Deactivate(reason);
		}
		activeExperiences.Clear();
		ShowCards(presentedIndex, false);
		presentedIndex = Target.NULL_CHAPTER;
	}

	/// <summary>
	/// Puts the chapter's cards in the experience column, or takes them out; a card not downloaded yet
	/// joins when it arrives, if the chapter is still shown.
	/// </summary>
	private void ShowCards(int chapterIndex, bool show)
	{
		ColumnDataHashTable column = CardManager.experiences;
		if (column == null || chapterIndex == Target.NULL_CHAPTER || target.Chapters[chapterIndex].cardIDs == null)
		{
			return;
		}
		foreach (int id in target.Chapters[chapterIndex].cardIDs)
		{
			CardBase card;
			if (cards.TryGetValue(id, out card))
			{
				if (show)
				{
					column.Add(card);
				}
				else
				{
					column.Remove(card);
				}
			}
			else if (show)
			{
				int change = changeCount;
				int cardID = id;
				IOManager.DownloadCard(cardID, (downloaded, url, error) =>
				{
					if (downloaded == null)
					{
						Log.Warning(string.Format("ChapterController: ShowCards: The card {0} could not be downloaded: {1}", cardID, error));
						return;
					}
					cards[cardID] = downloaded;
					if (change == changeCount)
					{
						column.Add(downloaded);
					}
				});
			}
		}
	}

	/// <summary>
	/// Downloads the files of one chapter once; done (if given) is told whether the chapter is
	/// ready, at once when it already is.
	/// </summary>
	private void DownloadChapter(int chapterIndex, Action<bool> done)
	{
		ChapterData chapter = target.Chapters[chapterIndex];
		if (chapter == null || IsDownloaded(chapterIndex))
		{
			if (done != null)
			{
				done(chapter != null);
			}
			return;
		}

		List<Action<bool>> waiters;
		if (!downloadWaiters.TryGetValue(chapterIndex, out waiters))
		{
			downloadWaiters[chapterIndex] = waiters = new List<Action<bool>>();
		}
		if (done != null)
		{
			waiters.Add(done);
		}
		if (downloads.ContainsKey(chapterIndex))
		{
			return;
		}

		string[] files = target.GetDownloadsNeededForChapter(chapterIndex);
		if (files == null)
		{
			FinishDownload(chapterIndex, false);
			return;
		}
		// Listed before the request starts, since a request for cached files can answer at once.
		downloads[chapterIndex] = null;
		IORequestsHandler request = IOManager.Download(files, (urls, error) =>
		{
			// A request no longer listed was cancelled by Reset.
			if (!downloads.Remove(chapterIndex))
			{
				return;
			}
			chapter.hasDownloadedAllNeededFiles = string.IsNullOrEmpty(error);
			FinishDownload(chapterIndex, chapter.hasDownloadedAllNeededFiles);
		});
		if (request == null)
		{
			downloads.Remove(chapterIndex);
			FinishDownload(chapterIndex, false);
		}
		else if (downloads.ContainsKey(chapterIndex))
		{
			downloads[chapterIndex] = request;
		}
	}

	/// <summary>
	/// A chapter whose experiences need no files counts as downloaded.
	/// </summary>
	private bool IsDownloaded(int chapterIndex)
	{
		ChapterData chapter = target.Chapters[chapterIndex];
		if (!chapter.hasDownloadedAllNeededFiles)
		{
			string[] files = target.GetDownloadsNeededForChapter(chapterIndex);
			chapter.hasDownloadedAllNeededFiles = files != null && files.Length == 0;
		}
		return chapter.hasDownloadedAllNeededFiles;
	}

	private void FinishDownload(int chapterIndex, bool downloaded)
	{
		List<Action<bool>> waiters;
		if (!downloadWaiters.TryGetValue(chapterIndex, out waiters))
		{
			return;
		}
		downloadWaiters.Remove(chapterIndex);
		foreach (Action<bool> waiter in waiters)
		{
			waiter(downloaded);
		}
	}
}
