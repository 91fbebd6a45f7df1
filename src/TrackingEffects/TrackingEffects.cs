/*
 * Tracking phases go from download through decompress to instantiate. IPhaseCompletion reports a
 * phase with a percent. The callbacks report when a chapter starts and finishes downloading and
 * decompressing, and when a target goes inactive.
 */
using UnityEngine;
using Targets.Chapters;

namespace TrackingEffects
{
	public enum TrackingPhase
	{
		None,
		Download,
		Decompress,
		Instantiate
	}
	
	public interface IPhaseCompletion
	{
		TrackingPhase Phase { get; }
		
		float FullPercent { get; }
	}
	
	public interface ITrackingEffectsCallbacks
	{
		void ChapterStartedDownloading( Targets.IChapterData target );
		
		void ChapterIsDoneDownloading( Targets.IChapterData target );
		
		void ChapterStartedDecompressing();
		
		void ChapterDoneDecompressing();

		void TargetIsDeActive( Targets.ITargetTransform target );
	}
}
