/*
 * Settings for the bar effect: a fill rate, which BarEffectBehavior applies as a fraction of the
 * remaining gap per second, and a colour that stays (50, 50, 255, 255) unless set.
 */
using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects.Galdarix
{
	public class BarEffectData : EffectBehaviorData
	{
		private Color32 defaultColor = new Color32 ( 50, 50, 255, 255 );

		public BarEffectData () : base()
		{
		}

		public float FillPercentPerSecond { get; private set; }

		public Color32 Color { get { return defaultColor; } private set { defaultColor = value; } }

		public override string ToString ()
		{
			return string.Format ("[BarEffectData: FillPercentPerSecond={0}, Color={1}, base={2}]",
				FillPercentPerSecond,
				Color,
				base.ToString ());
		}
	}
}
