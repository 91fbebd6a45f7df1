/*
 * Each frame, the button eases its clip time toward the tier's shared Rotation plus its own slot
 * offset, and shows it by sampling the clip for its tier level.
 */
using System;
using UI.Cards;
using UnityEngine;

namespace UI.AppMenu.ArMenu
{
    /// <summary>
    /// Generic TierButton class. Samples the rotation animation clip of its TierLevel
    /// and registers itself with the ATier it belongs to.
    /// </summary>
    public class TierButton : MonoBehaviour
    {
        private const float LERP_STRENGTH = 10f;

        private float animationLerp;

        private Transform rootTransform;

        private Transform transformCache;

        private float currentRotation;

        private TierLevel tierLevel;

        private Func<float> getGlobalRotation;

        /// <summary>
        /// Slot offset within the tier; ATier's layout writes it and closing shrinks it.
        /// </summary>
        public float targetLocalRotation;

        [EnumerateArray(typeof(TierLevel))]
        [SerializeField]
        private AnimationClip[] rotationClips = new AnimationClip[2];
        public UISprite Icon
        {
            get;
            private set;
        }

        public string ButtonName
        {
            get;
            private set;
        }

        private float rotation
        {
            get { return currentRotation; }
            set
            {
                currentRotation = value;
                // Sampling at a time clamped to 0..1 parks buttons scrolled past either end at the
                // clip's start or end, while currentRotation itself stays unclamped.
                gameObject.SampleAnimation(rotationClips[(int)tierLevel], Mathf.Clamp01(currentRotation));
            }
        }

        private float targetRotation
        {
            get { return getGlobalRotation() + targetLocalRotation; }
        }

        private void Awake()
        {
            transformCache = transform;
            Icon = GetComponentInChildren<UISprite>();
            Icon.MakePixelPerfect();
        }

        private void Start()
        {
            rootTransform = transformCache.parent;
            // GetButton matches on the parent's name, not this GameObject's.
            ButtonName = rootTransform.name;

            ATier tier = GetComponentInParent<ATier>();
            tierLevel = tier.Level;

            getGlobalRotation = () => tier.Rotation;

            // Registering in Start, after Awake has found the Icon, lets the tier rename, bind or
            // destroy this button.
            tier.RegisterNewButton(this);
        }

        private void Update()
        {
            // There is no tier to follow until Start has run.
            if (getGlobalRotation != null)
            {
                // SpringLerp with strength 10 closes part of the gap each frame, scaled by
                // deltaTime, so the button eases toward its target instead of jumping.
                rotation = NGUIMath.SpringLerp(rotation, targetRotation, LERP_STRENGTH, Time.deltaTime);
            }
        }
    }
}
