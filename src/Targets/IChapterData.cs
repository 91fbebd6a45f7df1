/*
 * A target's chapter data: its game object, its ChapterData array, its experiences keyed by
 * string, and the downloads needed by chapter index. The namespace also declares the chapter
 * transition types.
 */
using System.Collections.Generic;


namespace Targets
{
    public interface IChapterData : ITargetTransform
    {
        UnityEngine.GameObject TargetGameObject { get; }

        Targets.Chapters.Data.ChapterData[] Chapters { get; }

        Dictionary<string, AExperience> Experiences { get; }

        string[] GetDownloadsNeededForChapter( int chapterIndex );

        void InitExperienceAnalytics( AExperience experience );
    }
}

namespace Targets.Chapters.Data
{
    public enum TransitionType
    {
        None,
        Slide,
        Scale,
        Flip
    }
}
