namespace TrackingEffects.Data
{
	/// <summary>
	/// Settings of one effect behaviour, read from the configuration JSON: the Resources path of
	/// the prefab that carries the behaviour. Subclasses add the behaviour's own settings.
	/// </summary>
	public class EffectBehaviorData
	{
		public EffectBehaviorData()
		{
		}

		public string PrefabPath { get; private set; }

		public override string ToString()
		{
			return string.Format("[EffectBehaviorData: PrefabPath={0}]", PrefabPath);
		}
	}
}
