using System;
using Targets.Chapters.Data;
using UnityEngine;
using Utilities;

namespace Targets.Chapters 
{
	/// <summary>
	/// Is used for determining what component is creating the events.
	/// All time events need a sender and we want to know what component created it.
	/// </summary>
	public interface IChapterChanger
	{
		/// <summary>
		/// Both events carry two ints, the same shape at start and finish.
		/// </summary>
		event Action<int,int> OnChangeChaptersStart;
		event Action<int,int> OnChangeChaptersFinished;
		int index { get; }
	}
}
