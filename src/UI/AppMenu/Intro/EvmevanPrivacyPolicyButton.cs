/*
 * Privacy-policy button that hides itself when UIManager has no policy URL. A click first checks
 * network connectivity and raises a hard no-connectivity error when offline. Otherwise it asks for
 * a number through an input prompt and opens the policy page only if that number passes the age
 * check; a failed or invalid entry shows an age-check prompt instead.
 */
using System;
using System.Net;
using UnityEngine;

namespace UI.AppMenu.Intro
{
    /// <summary>
    /// This class handles when the Evmevan privacy policy button is clicked.
    /// </summary>
    public class EvmevanPrivacyPolicyButton : MonoBehaviour, IHasOnClick
    {
        public Texture2D thumbnailForPrompt;

        public string AnalyticsNameOfInputType
        {
            get { return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME; }
        }

        public string AnalyticsNameOfInput
        {
            get { return name; }
        }

        private void Awake()
        {
            if (string.IsNullOrEmpty(UIManager.privacyPolicy))
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// When this is clicked, it asks for the user's birth year and then brings up Evmevan's privacy policy in a web page.
        /// </summary>
        private void OnClick()
        {
            if (IOManager.IsDisconnectedFromNetwork)
            {
                string message = string.Format("EvmevanPrivacyPolicyButton: CheckNetwork: IOManager.GetConnectivityStatus=\"{0}\".", IOManager.GetConnectivityStatus());
                ErrorSystem.RaiseHardError(new WebException(message), GlobalDataKeys.ErrorKeys.NO_CONNECTIVITY_ERROR);
                return;
            }

            EvmevanManager.Instance.PromptManager.CreateInputPrompt(thumbnailForPrompt, Localization.Get("ageGateQuestion"), CancelCallBack, Localization.Get("enterButton"), InputCallback, "", UIInput.KeyboardType.NumberPad, 4);

        }

        private void InputCallback(string returnString)
        {
            int age;
            const int ageCutOff = 13;
            // Text that is not an integer shows the invalid-entry prompt instead.
            if (int.TryParse(returnString,out age))
            {
                // The entry is subtracted from the current year, so it is read as a birth year:
                // with current year Y, entering Y-13 passes and Y-12 is refused.
                if ((DateTime.Today.Year - age) >= ageCutOff)
                {
                    // The page opens only while a policy URL is still set.
                    if (!string.IsNullOrEmpty(UIManager.privacyPolicy))
                    {
                        Utilities.Presentations.PresentWebPage(UIManager.privacyPolicy, string.Empty, GlobalDataKeys.ShareType.NONE);
                    }
                }
                else
                {
                    
                    EvmevanManager.Instance.PromptManager.CreatePrompt(thumbnailForPrompt, Localization.Get("ageCheck"), Localization.Get("ageCheckText1"),CancelCallBack,Localization.Get("ok"),CancelCallBack);
                }
            }else
            {
                EvmevanManager.Instance.PromptManager.CreatePrompt(thumbnailForPrompt, Localization.Get("ageCheck"), Localization.Get("ageCheckInvalid"), CancelCallBack, Localization.Get("ok"), CancelCallBack);
            }
        }

        /// <summary>
        /// Cancel and OK on the refusal prompts both land here, which only logs a warning.
        /// </summary>
        private void CancelCallBack()
        {
            Utilities.Log.Warning("User Cancelled.......");
        }
    }
}
