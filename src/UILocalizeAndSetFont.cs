using UnityEngine;

/// <summary>
/// Localizes and sets font type of labels.
/// </summary>
public class UILocalizeAndSetFont : MonoBehaviour
{
    const string FONT_PATH = "fontPath";
    const string LABEL_WARNING = "Label not attached to the gameobject";

    UILocalize localize;

    public string key;
    public FontStyle style = FontStyle.Normal;

    /// <summary>
    /// Start runs only once, so OnEnable skips work until Start has set up localization; later
    /// enables reapply it.
    /// </summary>
    bool mStarted = false;

    /// <summary>
    /// Localize the text on start.
    /// </summary>

    public void Start()
    {
        mStarted = true;
        GetOrAddLocalize();
        SetFont();
    }

    /// <summary>
    /// Gets or adds UILocalize
    /// </summary>
    private void GetOrAddLocalize()
    {
        localize = gameObject.GetComponent<UILocalize>();
        if (localize == null)
        {
            localize = gameObject.AddComponent<UILocalize>();
        }
        if (localize != null)
        {
            localize.key = key;
            localize.enabled = true;
        }
    }

    /// <summary>
    /// Localize the text whenever the localization language changes.
    /// </summary>

    public void OnEnable()
    {
        if (mStarted)
        {
            GetOrAddLocalize();
            SetFont();
        }
    }

    /// <summary>
    /// Set font style along with localization.
    /// </summary>
    void SetFont()
    {
        UILabel lbl = GetComponent<UILabel>();
        if (lbl != null)
        {
            if (string.IsNullOrEmpty(FONT_PATH))
                return;

            // The key is "fontPath" plus the style name, for example "fontPathBold". If no font
            // loads with it, the style-less key is tried.
            string prefix = Localization.Get(string.Format("{0}{1}", FONT_PATH, style.ToString()));
            if (LoadAndSetFont(prefix, lbl))
                return;

            // Try to load and set font without style if fail to set with style
            Debug.Log(string.Format("Style {0} font failed, will try default font", style.ToString()));
            string overall = Localization.Get(FONT_PATH);
            LoadAndSetFont(overall, lbl);
        }
        else
            Debug.LogWarning(LABEL_WARNING);
    }

    bool LoadAndSetFont(string localizedFontPath, UILabel lbl)
    {
        if (!string.IsNullOrEmpty(localizedFontPath))
        {
            // The localized value is used as a Resources path. A missing or non-Font asset yields
            // null and returns false.
            Font lblFont = Resources.Load(localizedFontPath) as Font;

            if (lblFont != null)
            {
                lbl.trueTypeFont = lblFont;
                return true;
            }
            else
                Debug.LogWarning(string.Format("Font: {0} is null, not set properly on label: {1}", localizedFontPath, lbl.name));
        }

        return false;
    }
}
