/*
 * Runs a view element's intro and outro animations for a ViewTransition, and loads elements from
 * prefabs or existing objects. A transition calls BeginIntro or BeginOutro, which records the
 * transition, picks an AnimationState and freezes it at its first pose. ControlTransition then
 * scrubs that state by a 0–1 alpha, or PlayTransition runs it at speed ±1 and returns the seconds
 * left. EndIntro or EndOutro clears this shared state and may destroy the object, depending on the
 * transition's anim_backwards flag. Loaded elements are parented under a named root object that is
 * kept across scene loads, and OnElementLoaded is raised for each one.
 */
using System;
using UnityEngine;

/// <summary>
/// Called from ViewTransition. Class used to play intro, outro, and transition animations.
/// </summary>
public class ViewElement : MonoBehaviour
{
    #region Public Delegates
    public static event Action<ViewElement> OnElementLoaded;

    public Action on_begin_transition;
    public Action on_end_transition;
    #endregion

    #region Private Variables
    private ViewTransition active_transition;
    private AnimationState anim;
    private bool anim_backwards = false;
    /// <summary>
    /// Null while no transition is active, true during an outro and false during an intro.
    /// </summary>
    public bool? transition_out = null;
    #endregion

    #region MonoBehavior Methods
    /// <summary>
    /// Elements start hidden, and only BeginIntro shows them again.
    /// </summary>
    void Awake()
    {
        gameObject.SetActive(false);
    }
    #endregion

    #region Transition Callbacks
    void BeginTransition(ViewTransition transition, bool is_transition_out)
    {
        // Unity's overloaded == makes this true once the object has been destroyed, even though
        // the C# reference remains.
        if (this == null)
            return;

        // Only logs; the new transition still replaces the old one.
        if (active_transition != null)
            Debug.LogError("Transition already active", this);

        active_transition = transition;
        transition_out = is_transition_out;

        if(on_begin_transition != null)
            on_begin_transition();
    }

    void EndTransition()
    {
        if (this == null)
            return;

        if (active_transition == null)
            Debug.LogError("Transition already ended: " + this.ToString());

        if (on_end_transition != null)
            on_end_transition();

        // Clearing anim and anim_backwards makes the next Begin call choose its animation from
        // scratch.
        active_transition = null;
        transition_out = null;
        anim = null;
        anim_backwards = false;
    }
    #endregion

    #region Control
    public void ControlTransition(float alpha)
    {
        if (!anim) return;

        // For example, an alpha of 0.25 on a reversed intro gives a normalizedTime of 0.75.
        if (anim_backwards) // If playing the transition_out backwards, invert alpha
            alpha = 1.0f - alpha;

        anim.normalizedTime = alpha;
    }

    public float PlayTransition()
    {
        if (!anim) return (0.0f);

        anim.weight = 1.0f;

        gameObject.SampleAnimation(anim.clip, anim.time);
        anim.enabled = true;

        float seconds;
        // Runs in reverse when the element's flag and the transition's flag differ, for example an
        // intro reused backwards as an outro on a forward transition; the time left is then
        // anim.time, counting down to 0.
        bool reverse = (anim_backwards != active_transition.anim_backwards);
        if (reverse)
        {
            anim.speed = -1.0f;
            seconds = anim.time;
        }
        else
        {
            anim.speed = +1.0f;
            // For example, with a length of 2 s and a time of 0.5 s, this returns 1.5 s.
            seconds = anim.length - anim.time;
        }
       
        return (seconds);
    }
    #endregion

    #region Intro Callbacks
    public void BeginIntro(ViewTransition transition)
    {
        if (this == null) return; // ViewElement is destroyed sometimes

        gameObject.SetActive(true); // Show element

        BeginTransition(transition, false);
        PrepareIntroAnimation(transition.intent);

        if (!anim) return;
        
        gameObject.SampleAnimation(anim.clip, anim.time);
        anim.enabled = true;
        // Speed 0 holds the sampled pose until ControlTransition or PlayTransition drives it.
        anim.speed = 0.0f;
        anim.weight = 1.0f;
    }

    public void EndIntro()
    {
        if (this == null) return; // ViewElement is destroyed sometimes
        // This flag has to be read before EndTransition clears active_transition; an intro that
        // ends on a backwards transition removes the element.
        bool destroy = (active_transition != null && active_transition.anim_backwards);

        EndTransition();

        if (destroy)
        {
            // Destroy takes effect at the end of the frame, so the name is emptied first and the
            // object no longer matches lookups by its old name in the meantime.
            gameObject.name = string.Empty;
            Destroy(gameObject);
        }
    }
    #endregion

    #region Outro Callbacks
    public void BeginOutro(ViewTransition transition)
    {
        if (this == null) return; // ViewElement is destroyed sometimes

        BeginTransition(transition, true);
        PrepareOutroAnimation(transition.intent);

        if (!anim) return;

        gameObject.SampleAnimation(anim.clip, anim.time);
        anim.enabled = true;
        anim.speed = 0.0f;
        anim.weight = 1.0f;
    }

    public void EndOutro()
    {
        if (this == null) return; // ViewElement is destroyed sometimes
        // Mirrors EndIntro: an outro that ends on a forward transition removes the element.
        bool destroy = (active_transition != null && !active_transition.anim_backwards);

        EndTransition();

        if (destroy)
        {
            gameObject.name = string.Empty;
            Destroy(gameObject);
        }
    }
    #endregion

    #region Prepare Animation
    void PrepareIntroAnimation(ViewTransition.Intent intent)
    {
        if (!animation && !ViewSettings.AddAnimationIfMissing(this))
            return;

        // Lookup order: intro_<intent>, then plain intro (skipped for Immediate), then the default
        // animation.
        anim = animation["intro_" + intent.ToString().ToLower()];

        // For example, the Immediate intent tries only "intro_immediate" and then falls through to
        // the default animation.
        if (!anim && intent != ViewTransition.Intent.Immediate)
            anim = animation["intro"];

        if(!anim)
            anim = ViewSettings.AddDefaultAnimationToView(this);
    }

    void PrepareOutroAnimation(ViewTransition.Intent intent)
    {
        if (this == null) return; // ViewElement is destroyed sometimes

        if (!animation && !ViewSettings.AddAnimationIfMissing(this))
            return;

        anim = animation["outro_" + intent.ToString().ToLower()];

        if (!anim && intent != ViewTransition.Intent.Immediate)
            anim = animation["outro"];

        // A named outro clip is played forwards; otherwise the intro clip is used, reversed.
        if (anim) return;

        // Play Intro Backwards
        PrepareIntroAnimation(intent);

        if (!anim)
            anim = ViewSettings.AddDefaultAnimationToView(this);

        if(anim)
        {
            // Starts at the end, so a reverse playback or an inverted alpha runs the intro back to
            // its first frame.
            anim.normalizedTime = 1.0f;
            anim_backwards = true;
        }
    }
    #endregion

    #region Load/Create Elements
    public static ViewElement Load(string element_name, string element_root_name)
    {
        // Returns null for an empty name or while loading is disabled.
        if (string.IsNullOrEmpty(element_name) || ViewElementLoadingStatus.Disabled) return (null);

        GameObject obj = (GameObject)Resources.Load(element_name, typeof(GameObject));
        if (obj == null)
        {
            ErrorSystem.RaiseSoftError(new Exception("No prefab found for " + element_name));
            return (null);
        }
        GameObject element_object = (GameObject)GameObject.Instantiate(obj, Vector3.zero, Quaternion.identity);

        return (FinishLoad(element_object, element_root_name));
    }

    public static ViewElement Load(GameObject obj, string element_root_name)
    {
        if (ViewElementLoadingStatus.Disabled) return (null);

        // The clone copies the source's active state, so the source is briefly activated to get an
        // active clone and then made inactive again.
        obj.SetActive(true);
        var instance = GameObject.Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
        obj.SetActive(false);

        // Adding the component guarantees that FinishLoad finds a ViewElement on the instance.
        if (!instance.GetComponent<ViewElement>()) 
            instance.AddComponent<ViewElement>();

        // The instance is left inactive, as Awake does for elements, so it stays hidden until
        // BeginIntro.
        instance.SetActive(false);

        return (FinishLoad(instance, element_root_name));
    }

    static ViewElement FinishLoad(GameObject element_object, string element_root_name)
    {
        // Create if doesn't exist
        GameObject element_root = GameObject.Find(element_root_name);
        // GameObject.Find only sees active objects; a missing root is created once and kept across
        // scene loads.
        if (!element_root)
        {
            element_root = new GameObject(element_root_name);
            GameObject.DontDestroyOnLoad(element_root);
        }

        ViewElement element = element_object.GetComponent<ViewElement>();

        Transform element_transform = element_object.transform;
        element_transform.parent = element_root.transform;
        element_transform.MakeLocalIdentity();
        
        if (OnElementLoaded != null)
            OnElementLoaded(element);

        return (element);
    }
    #endregion
}
