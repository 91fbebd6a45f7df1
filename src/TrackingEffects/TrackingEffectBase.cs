using System;
using Targets;
using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects
{
	/// <summary>
	/// The on-screen visual of one tracking sequence: scanning while nothing is tracked, then the
	/// download and decompress phases of the chapter of the target it is given. It reports the
	/// phase it shows, and its progress, to its effect behaviours.
	/// </summary>
	public abstract class TrackingEffectBase : MonoBehaviour, IPhaseCompletion
	{
		public enum State
		{
			Scanning,
			TransitionToTracking,
			DownloadStart,
			DecompressStart
		}

		private ITargetTransform currentTarget;
		private Action<TrackingEffectBase, ITargetTransform> clearCallback;
		private bool ended;

		public State state { get; protected set; }

		/// <summary>
		/// Giving a target to a scanning effect moves it on toward tracking, placed on the target.
		/// </summary>
		public ITargetTransform target
		{
			get { return currentTarget; }
			set
			{
				currentTarget = value;
				if (currentTarget == null)
				{
					return;
				}
				if (currentTarget.Transform != null)
				{
					transform.parent = currentTarget.Transform;
					transform.MakeLocalIdentity();
				}
				if (state == State.Scanning)
				{
					state = State.TransitionToTracking;
				}
			}
		}

		public TrackingPhase Phase
		{
			get
			{
				switch (state)
				{
					case State.DownloadStart:
						return TrackingPhase.Download;
					case State.DecompressStart:
						return TrackingPhase.Decompress;
					case State.TransitionToTracking:
						return TrackingPhase.Instantiate;
					default:
						return TrackingPhase.None;
				}
			}
		}

		/// <summary>
		/// The download progress (0 to 1) while downloading; 0 in the other phases.
		/// </summary>
		public float FullPercent
		{
			get { return Phase == TrackingPhase.Download ? Mathf.Clamp01(IOManager.ProgressComplete) : 0f; }
		}

		/// <summary>
		/// Called once by TrackingEffectData.Create.
		/// </summary>
		public void Init(TrackingEffectData data, ITargetTransform target, Action<TrackingEffectBase, ITargetTransform> clearCallback)
		{
			this.clearCallback = clearCallback;
			state = State.Scanning;
			this.target = target;
			DoInit(data);
		}

		public void DecompressStart()
		{
			state = State.DecompressStart;
		}

		/// <summary>
		/// Ends the effect: its behaviours stop, the creator is told through the clear callback,
		/// and the object is destroyed.
		/// </summary>
		public void Deactivate()
		{
			if (ended)
			{
				return;
			}
			ended = true;
			DoDeactivate();
			ChapterChangingIndicator.RemoveSubscriber(this);
			if (clearCallback != null)
			{
				clearCallback(this, currentTarget);
			}
			Destroy(gameObject);
		}

		protected abstract void DoInit(TrackingEffectData data);

		protected abstract void DoDeactivate();

		/// <summary>
		/// An effect destroyed from outside (leaving AR) still leaves the chapter-change indicator.
		/// </summary>
		private void OnDestroy()
		{
			ChapterChangingIndicator.RemoveSubscriber(this);
		}
	}
}
