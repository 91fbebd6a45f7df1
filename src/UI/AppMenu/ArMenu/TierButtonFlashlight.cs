/*
 * Toggles the device flashlight from a tier button. State and availability are static, so every
 * instance shows the same icon. Init hooks app pause and quit; on pause the light is switched off
 * and every live instance's icon is reset.
 */
using System;
using UI.Cards;
using UnityEngine;

namespace UI.AppMenu.ArMenu
{
    public class TierButtonFlashlight : MonoBehaviour, IHasOnClick
    {
        private TierButton button;

        /// <summary>
        /// Indexed by FlashlightState, so its length is the Total marker.
        /// </summary>
        private static readonly string[] flashlightStateIconNames = new string[(int)FlashlightState.Total]
        {
            "iconFlashlight",
            "iconFlashlightActive"
        };

        private static FlashlightState state = FlashlightState.Off;

        private static bool? _flashLightAvailable = null;

        public static bool flashLightAvailable
        {
            get 
            {
                // Probed once by switching the light off, and that call's result is cached as
                // whether a flashlight is present.
                if (_flashLightAvailable == null)
                {
                    _flashLightAvailable = TrackerManagerTools.CameraDevice.SetFlashlightEnabled(false);
                }

                return _flashLightAvailable.Value; 
            }
        }

        /// <summary>
        /// Pause handling works only after this has run; DeInit unhooks both handlers on quit.
        /// </summary>
        public static void Init()
        {
            ApplicationManager.DoOnApplicationPause += DoOnApplicationPause;
            ApplicationManager.DoOnApplicationQuit += DeInit;
        }

        private void Start()
        {
            button = GetComponent<TierButton>();
            button.Icon.spriteName = flashlightStateIconNames[(int)state];
            button.Icon.MakePixelPerfect();
        }

        private void OnClick()
        {
            // Cycles Off to On and wraps Total back to Off, so the state always indexes a valid
            // icon name.
            int nextState = (int)state + 1;
            state = (FlashlightState)nextState;

            if (nextState == (int)FlashlightState.Total)
            {
                state = FlashlightState.Off;
            }

            TrackerManagerTools.CameraDevice.SetFlashlightEnabled(state == FlashlightState.On);

            button.Icon.spriteName = flashlightStateIconNames[(int)state];
            button.Icon.MakePixelPerfect();
        }

        private static void DeInit()
        {
            ApplicationManager.DoOnApplicationQuit -= DeInit;
            ApplicationManager.DoOnApplicationPause -= DoOnApplicationPause;
        }

        private static void DoOnApplicationPause(bool pause)
        {
            if (pause)
            {
                NotifyFlashlightIsOff();
            }
        }

        private static void NotifyFlashlightIsOff()
        {
            // Does nothing if availability was never probed or was false.
            if (_flashLightAvailable != null && _flashLightAvailable.Value)
            {
                state = FlashlightState.Off;
                TrackerManagerTools.CameraDevice.SetFlashlightEnabled(state == FlashlightState.On);

                // The buttons on screen show the light off too.
                foreach (TierButtonFlashlight flashlight in FindObjectsOfType<TierButtonFlashlight>())
                {
                    if (flashlight.button != null)
                    {
                        flashlight.button.Icon.spriteName = flashlightStateIconNames[(int)state];
                        flashlight.button.Icon.MakePixelPerfect();
                    }
                }
            }
        }

		public String AnalyticsNameOfInputType
		{
			get
			{
				return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
			}
		}

		public String AnalyticsNameOfInput
		{
			get 
			{
				return name;
			}
		}

        private enum FlashlightState
        {
            Off = 0,
            On,
            Total,
        }
    }
}
