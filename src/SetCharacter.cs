/*
 * Drives one character tile: it shows a saved character's thumbnail and name, and on click loads
 * that character into selfie mode. Initialize picks the texture sources. "Preload" characters read
 * the thumbnail from streaming assets and download the texture and bundle before the button is
 * enabled, while others read both textures under the content manager's UnityDirectory. A click
 * sets the static isLoading lock shared by all tiles. Stored characters then get a play, delete or
 * cancel prompt, and preloaded ones go straight to play. Play loads instantOn.json as a Target,
 * points its first AR experience at the character's bundle, makes it current, and enables
 * SelfieMode when chapter 1 finishes.
 */
using UnityEngine;
using System;
using System.Linq;

public class SetCharacter : MonoBehaviour, IHasOnClick {

    public UITexture textureComp;
    public UILabel labelComp;
    public UIButton buttonComp;

    public CharacterSaveData character;

    public bool autoInitialize = false;

    /// <summary>
    /// Because this is static, one click on any tile blocks clicks on every tile until
    /// CancelPressed or an OnEnable resets it.
    /// </summary>
    static bool isLoading = false;
    /// <summary>
    /// Filled asynchronously by SavedCharTexture, and ConfigureTargetData passes on whatever it
    /// holds at that moment, which may still be null.
    /// </summary>
    Texture2D extractedSavedTexture;

    public UIScrollView scrollViewComp;

    public string AnalyticsNameOfInputType {
        get {
            return AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME;
        }
    }

    public string AnalyticsNameOfInput {
        get {
            return name;
        }
    }

    /// <summary>
    /// Auto-initialization goes through the one-argument overload, so on this path scrollViewComp
    /// stays at its serialized value.
    /// </summary>
    void Awake() {
        buttonComp = GetComponent<UIButton>();
        if (autoInitialize) {
            if (character != null) {
                Initialize(character);
            } else {
                Debug.LogWarning("SetCharacter: Awake : Could not auto Initialize, Character not set...");
            }
        }
    }

    /// <summary>
    /// Does the same loading as the one-argument overload, and also stores the scroll view and
    /// points any child UIDragScrollView at it, so dragging the tile scrolls the list.
    /// </summary>
    public void Initialize(CharacterSaveData saveData, UIScrollView _scrollViewComp) {
        character = saveData;

        // A preloaded tile's button stays disabled until the download callback reports no error,
        // and after a failed download it stays disabled. The texture and bundle paths get the same
        // three insertions in a fixed order: content base, platform, bundle version.
        if(saveData.TargetID == "Preload") {
            buttonComp.isEnabled = false;

            string thumbnailPath = character.ThumbnailSavePath.Replace("#StreamingAssets", Application.streamingAssetsPath);
            IOManager.GetTexture(thumbnailPath, SavedThumbnail, 512);

            string characterTexturePath = JSONSerializer.InsertContentBase(character.TexturePath);
            characterTexturePath = JSONSerializer.InsertPlatform(characterTexturePath);
            characterTexturePath = JSONSerializer.InsertBundleVersion(characterTexturePath);

            string bundlePath = JSONSerializer.InsertContentBase(character.BundlePath);
            bundlePath = JSONSerializer.InsertPlatform(bundlePath);
            bundlePath = JSONSerializer.InsertBundleVersion(bundlePath);

            var paths = new string[] { characterTexturePath, bundlePath };
            // requestedURLs[0] is the character texture because of the order of the array above; the
            // bundle at index 1 is only downloaded here and resolved again in ConfigureTargetData.
            IOManager.Download(paths, (requestedURLs, error) => {
                if(error == null) {
                    IOManager.GetTexture(requestedURLs[0], SavedCharTexture, 512);
                    buttonComp.isEnabled = true;
                }
            });
        } else {
            // Stored characters keep paths relative to the content manager's UnityDirectory.
            IOManager.GetTexture(EvmevanManager.Instance.ContentManager.UnityDirectory + character.ThumbnailSavePath, SavedThumbnail, 512);
            IOManager.GetTexture(EvmevanManager.Instance.ContentManager.UnityDirectory + character.TexturePath, SavedCharTexture, 512);
        }

        scrollViewComp = _scrollViewComp;

        if (gameObject.GetComponentInChildren<UIDragScrollView>() != null) {
            gameObject.GetComponentInChildren<UIDragScrollView>().scrollView = _scrollViewComp;
        }

        // These early returns happen after the texture requests have started, so the textures
        // still load, but the analytics overrides keep their old book ID.
        ApplicationManager applicationManager = ApplicationManager.Instance;
        if (applicationManager == null) {
            Utilities.Log.Error("SetCharacter: Initialize: Could not access the ApplicationManager.");
            return;
        }

        AnalyticsReporter analyticsReporter = applicationManager.AnalyticsReporter;
        if (analyticsReporter == null) {
            Utilities.Log.Error("SetCharacter: Initialize: Could not access the AnalyticsReporter.");
            return;
        }

        // Passing true also includes inactive children, so hidden buttons get the book ID too.
        AnalyticsParameterizedTargetOverride[] analytics = gameObject.GetComponentsInChildren<AnalyticsParameterizedTargetOverride>(true);
        foreach (AnalyticsParameterizedTargetOverride obj in analytics) {
            Debug.LogWarning(string.Format("SETTING BOOK ID <obj.name={0}><bookId={1}>", obj.name, saveData.BookID));
            obj.bookId = saveData.BookID;
            AnalyticsReporter.SetInputLoggerValues(analyticsReporter, obj.gameObject, "Button", AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME);
        }
    }
    public void Initialize(CharacterSaveData saveData) {
        character = saveData;

        if (saveData.TargetID == "Preload") {
            buttonComp.isEnabled = false;

            string thumbnailPath = character.ThumbnailSavePath.Replace("#StreamingAssets", Application.streamingAssetsPath);
            IOManager.GetTexture(thumbnailPath, SavedThumbnail, 512);

            string characterTexturePath = JSONSerializer.InsertContentBase(character.TexturePath);
            characterTexturePath = JSONSerializer.InsertPlatform(characterTexturePath);
            characterTexturePath = JSONSerializer.InsertBundleVersion(characterTexturePath);

            string bundlePath = JSONSerializer.InsertContentBase(character.BundlePath);
            bundlePath = JSONSerializer.InsertPlatform(bundlePath);
            bundlePath = JSONSerializer.InsertBundleVersion(bundlePath);

            var paths = new string[] { characterTexturePath, bundlePath };
            IOManager.Download(paths, (requestedURLs, error) => {
                if (error == null) {
                    IOManager.GetTexture(requestedURLs[0], SavedCharTexture, 512);
                    buttonComp.isEnabled = true;
                }
            });
        } else {
            IOManager.GetTexture(EvmevanManager.Instance.ContentManager.UnityDirectory + character.ThumbnailSavePath, SavedThumbnail, 512);
            IOManager.GetTexture(EvmevanManager.Instance.ContentManager.UnityDirectory + character.TexturePath, SavedCharTexture, 512);
        }

        ApplicationManager applicationManager = ApplicationManager.Instance;
        if (applicationManager == null) {
            Utilities.Log.Error("SetCharacter: Initialize: Could not access the ApplicationManager.");
            return;
        }

        AnalyticsReporter analyticsReporter = applicationManager.AnalyticsReporter;
        if (analyticsReporter == null) {
            Utilities.Log.Error("SetCharacter: Initialize: Could not access the AnalyticsReporter.");
            return;
        }

        AnalyticsParameterizedTargetOverride[] analytics = gameObject.GetComponentsInChildren<AnalyticsParameterizedTargetOverride>(true);
        foreach(AnalyticsParameterizedTargetOverride obj in analytics) {
            Debug.LogWarning(string.Format("SETTING BOOK ID <obj.name={0}><bookId={1}>", obj.name, saveData.BookID));
            obj.bookId = saveData.BookID;
            AnalyticsReporter.SetInputLoggerValues(analyticsReporter, obj.gameObject, "Button", AnalyticsMenuInputLogger.DEAFAULT_INPUT_TYPE_NAME);
        }
    }

    /// <summary>
    /// This is to reset a static bool variable when you go back to this screen... 
    /// Otherwise you would not be able to click on a character after going to MyStuffScreen -> Back to Title -> MyStuffScreen
    /// </summary>
    void OnEnable() {
        isLoading = false;
    }

    /// <summary>
    /// Clears any open prompt so it does not stay on screen after the tile goes away.
    /// </summary>
    void OnDisable() {
        ClearPrompt();
    }

    void ClearPrompt() {
        if (EvmevanManager.Instance != null && EvmevanManager.Instance.PromptManager != null && EvmevanManager.Instance.PromptManager.CurrentController != null) {
            EvmevanManager.Instance.PromptManager.CurrentController.ClearPrompt();
        }
    }

    void OnClick() {

        if (isLoading) return;
        isLoading = true;

        // bookIDSelected is set before any prompt opens, so a later screen can use it
        // (ScrollViewButton reads it to pick a pane). Which branch runs depends only on TargetID.
        EvmevanManager.Instance.bookIDSelected = character.BookID;
        if (character.TargetID != "Preload" && isLoading) {
            // The prompt maps its dismiss callback to CancelPressed and its two buttons to
            // PlayPressed and DeletePressed.
            EvmevanManager.Instance.PromptManager.CreatePrompt(EvmevanManager.Instance.ContentManager.UnityDirectory + character.ThumbnailSavePath, character.CharacterName,
            Localization.Get("setCharacterPromptText"),
            CancelPressed, Localization.Get("menuButtonPlay"), PlayPressed, Localization.Get("delete"), DeletePressed);
            buttonComp.isEnabled = false;
        } else if (isLoading) {
            buttonComp.isEnabled = false;
            PlayPressed();
        }
    }

    /// <summary>
    /// Unlocks every tile through the static flag but re-enables only this tile's button.
    /// TargetReturned and the delete prompt's "no" path also come through here.
    /// </summary>
    void CancelPressed() {
        isLoading = false;
        buttonComp.isEnabled = true;

        scrollViewComp.centerOnChild.Recenter();
    }

    void PlayPressed() {
        // The loading prompt's image is resolved the same way as in Initialize. The target always
        // comes from instantOn.json in streaming assets, and the character-specific parts are
        // applied later in ConfigureTargetData.
        string pathToImage = EvmevanManager.Instance.ContentManager.UnityDirectory + character.ThumbnailSavePath;
        if (character.TargetID == "Preload") {
            pathToImage = character.ThumbnailSavePath.Replace("#StreamingAssets", Application.streamingAssetsPath);
        }
        EvmevanManager.Instance.PromptManager.CreatePrompt(pathToImage, Localization.Get("loadingBookMessage"), Localization.Get("pleaseWait"));
        IOManager.GetTarget(Application.streamingAssetsPath + "/instantOn.json", TargetReturned, false);
    }

    void DeletePressed() {
        EvmevanManager.Instance.PromptManager.CreatePrompt(EvmevanManager.Instance.ContentManager.UnityDirectory + character.ThumbnailSavePath, Localization.Get("delete"),
            Localization.Get("setCharacterDeletePromptText"),
            CancelPressed, Localization.Get("yes"), YesPressed, Localization.Get("no"), CancelPressed);

        scrollViewComp.centerOnChild.Recenter();
    }


    /// <summary>
    /// Destroy(this) removes only this component, and Unity defers it to the end of the frame, so
    /// the Recenter call below still runs. The menu reload is skipped while a UI transition is
    /// already in progress.
    /// </summary>
    void YesPressed() {
        EvmevanManager.Instance.Manifest.DeleteCharacterData(character);
        Destroy(this);

        if (!UIManager.Transitioning) {
            UIManager.ChangeMenuState("MyStuffScreen");
        }


        scrollViewComp.centerOnChild.Recenter();
    }
    #region CLICK HANDLER CALLBACKS

    /// <summary>
    /// Error is checked before data, so an error resets the tile even when data came back.
    /// </summary>
    void TargetReturned(Target data, string url, string error) {
        if (!string.IsNullOrEmpty(error)) {
            Debug.LogError("CRITICAL ERROR: " + error);
            // The loading prompt goes, and the tiles take clicks again.
            ClearPrompt();
            CancelPressed();
            return;
        }

        if (data != null) {
            ConfigureTargetData(data);
        } else {
            Debug.LogError("CRITICAL ERROR: Target Data Null");
        }
    }

    void ConfigureTargetData(Target data) {
        if (data != null) {
            data.LoadExtractedTexture(extractedSavedTexture);

            // Only the first entry of Experiences is used, and ElementAt throws on an empty
            // collection. When that entry is not an ARExperience, the target is still made
            // current, with its bundle URL unchanged.
            var exp = data.Experiences.ElementAt(0).Value as ARExperience;
            if (exp != null) {

                // The bundle URL is expanded exactly as it was for the download in Initialize. The
                // target's ID is also set to "Preload".
                if (character.TargetID == "Preload") {
                    string bundlePath = JSONSerializer.InsertContentBase(character.BundlePath);
                    bundlePath = JSONSerializer.InsertPlatform(bundlePath);
                    bundlePath = JSONSerializer.InsertBundleVersion(bundlePath);

                    exp.bundleURL = bundlePath;

                    data.UpdateTargetID(character.TargetID);
                } else {
                    exp.bundleURL = EvmevanManager.Instance.ContentManager.UnityDirectory + character.BundlePath;
                }
            }
            FinishConfigureTargetData(data);
        }
    }

    void FinishConfigureTargetData(Target data) {
        EvmevanManager.Instance.SetCurrentTarget(data);
        EnableSelfie();
    }

    void EnableSelfie() {
        // A new empty GameObject stands in as the target object for Init and as the object for
        // experience 1.
        GameObject stubGameObject = new GameObject();

        EvmevanManager.Instance.CurrentTarget.Init(stubGameObject, null, Vector2.one);
        EvmevanManager.Instance.CurrentTarget.SetExperienceTargetGameObject(1, stubGameObject);
        EvmevanManager.Instance.CurrentTarget.Activate(null);
        EvmevanManager.Instance.CurrentTarget.ChangeChapterIndex(1);
        // The handler reads CurrentTarget when the chapter finishes, not when it is subscribed.
        EvmevanManager.Instance.CurrentTarget.OnCurrentChapterFinished += () => {
            SelfieMode.Instance.Enable(EvmevanManager.Instance.CurrentTarget);
        };
    }
    #endregion

    #region IO CALLBACKS
    /// <summary>
    /// The url and error arguments are ignored, so a failed load stores whatever texture the
    /// callback passes, possibly null.
    /// </summary>
    void SavedCharTexture(Texture2D t, string url, string error) {
        extractedSavedTexture = t;
    }

    /// <summary>
    /// The name label is filled only when the thumbnail callback arrives, so both appear together.
    /// </summary>
    void SavedThumbnail(Texture2D t, string url, string error) {
        textureComp.mainTexture = t;
        labelComp.text = character.CharacterName;
    }
    #endregion
}
