/*
 * Switches the handler to a chapter, converting the one-based inspector number to zero-based:
 * chapter 3 is sent as 2.
 */
using UnityEngine;

	public abstract class ChangeChapterReactorImpl: FireReactorBase {
	
	[Range(1, 8)]
	public int chapterNumber = 1;
	
	public override void Fire() {
		if (handler != null) {
			handler.ChangeChapter(chapterNumber-1);
		} else {
			Debug.LogError("Null experience handler in redirect");
		}
	}
}
