using TrackingEffects.Data;

namespace TrackingEffects.EffectBehaviors
{
	/// <summary>
	/// An effect behaviour with its settings and the phase it shows the progress of, both given
	/// by the tracking effect that instantiates it.
	/// </summary>
	public abstract class EffectBehavior<T> : EffectBehaviorBase where T : EffectBehaviorData
	{
		protected T data;

		protected IPhaseCompletion PhaseCompletion { get; private set; }

		public void Init(T data, IPhaseCompletion phaseCompletion)
		{
			this.data = data;
			this.PhaseCompletion = phaseCompletion;
		}
	}
}
