/*
 * Sets up colour recognition on a chapter target. Initialize subscribes to tracking events and
 * copies the extraction thresholds from the manager's ExtractionSettings. It then adds one
 * ColorRecoProcess component per reco colour of each unlocked magic crayon and registers each as a
 * subprocess before PrepareSubProcesses starts. Particle effects are switched on when tracking is
 * found for the target whose game object is this one, and off when it is lost. Deinitialize drops
 * both handlers before the base teardown.
 */
using UnityEngine;
using Targets;

public class ColorizationProcessor : EvmevanProcessor {
    public CoreTrackableEventHandler eventHandler;

    /// <summary>
    /// These inspector defaults are overwritten with the manager's settings in Initialize.
    /// </summary>
    public int derivedMipLevel = 0;
    public int derivedPixelSteps = 0;
    public float derivedHue = 0.15f;
    public float derivedSaturationMin = 1f;
    public float derivedBrightnessMin = 1f;

    public override void Initialize(Target _parentTarget)
    {
        base.Initialize(_parentTarget);

        // Removing before adding keeps a repeated Initialize from subscribing twice.
        TargetManager.TrackingFoundEvent -= OnTrackingFound;
        TargetManager.TrackingFoundEvent += OnTrackingFound;
        TargetManager.TrackingLostEvent -= OnTrackingLost;
        TargetManager.TrackingLostEvent += OnTrackingLost;

        derivedHue = EvmevanManager.Instance.ExtractionSettings.colorRecoHueLevel;
        derivedMipLevel = EvmevanManager.Instance.ExtractionSettings.colorRecoMipLevel;
        derivedBrightnessMin = EvmevanManager.Instance.ExtractionSettings.brightnessMin;
        derivedSaturationMin = EvmevanManager.Instance.ExtractionSettings.saturationMin;
        derivedPixelSteps = EvmevanManager.Instance.ExtractionSettings.pixelSteps;

        eventHandler = gameObject.GetComponent<CoreTrackableEventHandler>();

        CreateColorRecoComponents();

        // Started after the components exist, so the subprocess list is already filled.
        StartCoroutine(PrepareSubProcesses());

        ready = true;
    }

    public override void Deinitialize()
    {
        TargetManager.TrackingFoundEvent -= OnTrackingFound;
        TargetManager.TrackingLostEvent -= OnTrackingLost;

        base.Deinitialize();
    }


    private void EnableParticles()
    {
        EvmevanManager.Instance.ToggleParticlesEffects(true);
    }


    private void DisableParticles()
    {
        EvmevanManager.Instance.ToggleParticlesEffects(false);
    }

    private void OnTrackingFound(IARTarget target)
    {
        // The events fire for every target, so the transform comparison keeps only this object's
        // own target.
        Target chapterTarget = (Target)target;
        if (chapterTarget.TargetGameObject.transform == transform)
        {
            EnableParticles();
        }
    }

    private void OnTrackingLost(IARTarget target)
    {
        Target chapterTarget = (Target)target;
        if (chapterTarget.TargetGameObject.transform == transform)
        {
            DisableParticles();
        }
    }

    private void CreateColorRecoComponents()
    {
        for (int i = 0; i < EvmevanManager.Instance.Manifest.MagicCrayons.Count; i++)
        {
            MagicCrayonColor color = EvmevanManager.Instance.Manifest.MagicCrayons[i];

            // Locked crayons get no recognition components.
            if (!color.IsUnlocked) continue;

            // Example: unlocked crayons with 3 and 1 reco colours yield 4 components, each bound
            // to one colour.
            for (int j = 0; j < color.colorRecoColors.Count; j++)
            {
                ColorRecoProcess colorRecoProcess = gameObject.AddComponent<ColorRecoProcess>();
                colorRecoProcess.crayonID = color.ItemID;
                colorRecoProcess.magicColor = color.colorRecoColors[j];
                colorRecoProcess.mipLevel = derivedMipLevel;
                colorRecoProcess.hueTol = derivedHue;
                colorRecoProcess.briMin = derivedBrightnessMin;
                colorRecoProcess.satMin = derivedSaturationMin;
                colorRecoProcess.imageTarget = gameObject.GetComponent<Vuforia.ImageTargetBehaviour>();
                colorRecoProcess.divisionNum = derivedPixelSteps;
                // The particle effect is looked up by the crayon's ItemID, so every colour of one
                // crayon shares the same effect.
                colorRecoProcess.particleEffect = EvmevanManager.Instance.ContentManager.ParticleEffects[color.ItemID];

                SubProcessors.Add(colorRecoProcess);
            }
        }
    }
}
