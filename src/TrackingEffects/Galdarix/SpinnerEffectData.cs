/*
 * Settings for the spinner: turns per second, which SpinnerEffectBehavior multiplies by 360, and a
 * colour that stays (50, 50, 255, 255) unless set. ToString prints that colour field directly.
 */
using TrackingEffects.Data;
using UnityEngine;

namespace TrackingEffects.Galdarix
{
	public class SpinnerEffectData : EffectBehaviorData
	{
		private Color32 defaultColor = new Color32 ( 50, 50, 255, 255 );

		public SpinnerEffectData () : base()
		{
		}

		public float RotationPerSecond { get; private set; }

		public Color32 Color { get { return defaultColor; } private set { defaultColor = value; } }

		public override string ToString ()
		{
			return string.Format ("[SpinnerEffectData: RotationPerSecond={0}, Color={1}, base={2}]",
			                       RotationPerSecond,
			                       defaultColor,
			                       base.ToString ());
		}
	}
}
