/*
 * Fills a prompt prefab's title, body, thumbnail, buttons or text input, and routes the player's
 * click to the caller's callback. PromptManager instantiates the prefab, so Awake has already
 * wired the button events and loaded the fonts. The manager then calls one setup method, which
 * stores the callbacks in fields. A click arrives in HandleOnButtonClicked, which calls the stored
 * callback for that button index and then destroys the prompt. While the prompt is enabled, the
 * object named Phone_Whole is hidden, and it is shown again on disable, which includes
 * destruction.
 */
using UnityEngine;
using System;

public class PromptController : MonoBehaviour
{
	public UITexture thumbnailComp;
	public UILabel 		titleTextComp;
	public UILabel 		bodyTextComp;
	
	public PromptButton cancelButton;
	
	public PromptButton buttonComp1;
	public PromptButton	buttonComp2;
	
	public UIInput inputComp;
	
	/// <summary>
	/// Loaded in Awake from localization keys. Each stays null when its key is missing or empty,
	/// and the setup methods then keep the fonts the prefab already has.
	/// </summary>
	private Font fontNormal;
	private Font fontBold;
	
	/// <summary>
	/// Set by the setup methods and read only by HandleOnButtonClicked; a null entry is logged as
	/// an error when its button is clicked.
	/// </summary>
	private Action cancelButtonClicked;
	private Action 			button1Clicked;
	/// <summary>
	/// Used instead of button1Clicked whenever inputComp is assigned, and receives the typed text.
	/// </summary>
	private Action<string> 	button1ClickedInput;
	private Action 			button2Clicked;
	
	private GameObject phone;
	/// <summary>
	/// Looked up by name each time the prompt is enabled and hidden while the prompt is up; a null
	/// result leaves the phone untouched.
	/// </summary>
	private void OnEnable()
	{
		phone = GameObject.Find("Phone_Whole");
		if(phone != null) {phone.SetActive(false);}
	}
	
	/// <summary>
	/// Also runs when ClearPrompt destroys the prompt, so closing any prompt restores the phone.
	/// </summary>
	private void OnDisable()
	{
		if(phone != null) {phone.SetActive(true);}
	}
	
	/// <summary>
	/// A null thumbnail leaves the prefab's texture unchanged, while the title and body are always
	/// overwritten.
	/// </summary>
	public void NoButtonPrompt(
		Texture2D _thumbnail,
		string _titleText,
		string _bodyText)
	{
		if(_thumbnail != null)
		{
			thumbnailComp.mainTexture = _thumbnail;
			
			AdjustThumbnail(thumbnailComp);
		}
			
		
		if(fontNormal != null)
		{
			bodyTextComp.trueTypeFont = fontNormal;
		}
		
		if(fontBold != null)
		{
			titleTextComp.trueTypeFont = fontBold;
		}
			
		titleTextComp.text 	= _titleText;
		bodyTextComp.text 	= _bodyText;
	}
	
	/// <summary>
	/// The texture is requested from IOManager and applied by GetTexture when it is delivered; a
	/// null or empty path skips the request.
	/// </summary>
	public void NoButtonPrompt(
		string _thumbnailPath,
		string _titleText,
		string _bodyText)
	{
		if(!string.IsNullOrEmpty(_thumbnailPath))
		{
			IOManager.GetTexture(_thumbnailPath, GetTexture, 512);
		}
			
		
		if(fontNormal != null)
		{
			bodyTextComp.trueTypeFont = fontNormal;
		}
		
		if(fontBold != null)
		{
			titleTextComp.trueTypeFont = fontBold;
		}
			
		titleTextComp.text 	= _titleText;
		bodyTextComp.text 	= _bodyText;
	}
	
	/// <summary>
	/// Unlike the no-button setup, the bold font also goes to the button label, and the cancel and
	/// first-button callbacks are stored for HandleOnButtonClicked.
	/// </summary>
	public void SingleButtonPrompt(
		Texture2D _thumbnail,
		string _titleText,
		string _bodyText,
		string _button1Text,
		Action _cancelButtonClicked,
		Action _button1Clicked)
	{
		if(_thumbnail != null)
		{
			thumbnailComp.mainTexture = _thumbnail;
			AdjustThumbnail(thumbnailComp);
		}		
		
		if(fontNormal != null)
		{
			bodyTextComp.trueTypeFont = fontNormal;
		}
		
		if(fontBold != null)
		{
			titleTextComp.trueTypeFont = fontBold;
			
			buttonComp1.labelComp.trueTypeFont = fontBold;
		}
		
		titleTextComp.text 	= _titleText;
		bodyTextComp.text 	= _bodyText;
		buttonComp1.labelComp.text = _button1Text;
		
		cancelButtonClicked = _cancelButtonClicked;
		button1Clicked		= _button1Clicked;
		
	}
	
	/// <summary>
	/// The parameter order differs from SingleButtonPrompt: the cancel callback comes before the
	/// first button text.
	/// </summary>
	public void DoubleButtonPrompt(
		Texture2D _thumbnail,
		string _titleText,
		string _bodyText,
		Action _cancelButtonClicked,
		string _button1Text,
		Action _button1Clicked,
		string _button2Text,
		Action _button2Clicked)
	{
		if(_thumbnail != null)
		{
			thumbnailComp.mainTexture = _thumbnail;
			AdjustThumbnail(thumbnailComp);
		}		
		
		if(fontNormal != null)
		{
			bodyTextComp.trueTypeFont = fontNormal;
		}
		
		if(fontBold != null)
		{
			titleTextComp.trueTypeFont = fontBold;
			buttonComp1.labelComp.trueTypeFont = fontBold;
			buttonComp2.labelComp.trueTypeFont = fontBold;
		}
		
		titleTextComp.text 			= _titleText;
		bodyTextComp.text 			= _bodyText;
		buttonComp1.labelComp.text 	= _button1Text;
		buttonComp2.labelComp.text 	= _button2Text;
	
		cancelButtonClicked = _cancelButtonClicked;
		button1Clicked		= _button1Clicked;
		button2Clicked 		= _button2Clicked;
		
	}
	
	
	public void SingleButtonPrompt(
		string _thumbnailPath,
		string _titleText,
		string _bodyText,
		string _button1Text,
		Action _cancelButtonClicked,
		Action _button1Clicked)
	{
		
		if(!string.IsNullOrEmpty(_thumbnailPath))
		{
			IOManager.GetTexture(_thumbnailPath, GetTexture, 512);
		}
				
		if(fontNormal != null)
		{
			bodyTextComp.trueTypeFont = fontNormal;
		}
		
		if(fontBold != null)
		{
			titleTextComp.trueTypeFont = fontBold;
			buttonComp1.labelComp.trueTypeFont = fontBold;
		}
		
		titleTextComp.text 	= _titleText;
		bodyTextComp.text 	= _bodyText;
		buttonComp1.labelComp.text = _button1Text;
		
		cancelButtonClicked = _cancelButtonClicked;
		button1Clicked		= _button1Clicked;
	}
	
	/// <summary>
	/// This overload checks titleTextComp for null before using it, so it also works with a prefab
	/// that has no title label.
	/// </summary>
	public void DoubleButtonPrompt(
		string _thumbnailPath,
		string _titleText,
		string _bodyText,
		Action _cancelButtonClicked,
		string button1Text,
		Action _button1Clicked,
		string button2Text,
		Action _button2Clicked)
	{
		if(!string.IsNullOrEmpty(_thumbnailPath))
		{
			IOManager.GetTexture(_thumbnailPath, GetTexture, 512);
		}
				
		if(fontNormal != null)
		{
			bodyTextComp.trueTypeFont = fontNormal;
		}
		
		if(fontBold != null)
		{
			if(titleTextComp != null)
			{
				titleTextComp.trueTypeFont = fontBold;
			}
			buttonComp1.labelComp.trueTypeFont = fontBold;
			buttonComp2.labelComp.trueTypeFont = fontBold;
		}
		
		if(titleTextComp != null)
		{
			titleTextComp.text 	= _titleText;
		}
		bodyTextComp.text 	= _bodyText;
		buttonComp1.labelComp.text = button1Text;
		buttonComp2.labelComp.text = button2Text;
	
		cancelButtonClicked = _cancelButtonClicked;
		button1Clicked		= _button1Clicked;
		button2Clicked 		= _button2Clicked;
	}
	
	/// <summary>
	/// Writes the prefilled text to inputComp.defaultText and stores an Action&lt;string&gt; in
	/// button1ClickedInput rather than button1Clicked. The body label is not touched, and the
	/// normal font goes to the input label.
	/// </summary>
	public void InputPrompt(
		Texture2D _thumbnail,
		string _titleText,
		Action _cancelButtonClicked,
		
		string _button1Text,
		Action<string> _button1Clicked,

		string _prefilledText		= " ",
		UIInput.KeyboardType _keyboardType = UIInput.KeyboardType.ASCIICapable,
		int _charLimit = 0
		)
	{
		if(_thumbnail != null)
		{
			thumbnailComp.mainTexture = _thumbnail;
			
			AdjustThumbnail(thumbnailComp);
		}		
		
		if(fontNormal != null)
		{
			inputComp.label.trueTypeFont = fontNormal;
		}
		
		if(fontBold != null)
		{
			titleTextComp.trueTypeFont = fontBold;
			buttonComp1.labelComp.trueTypeFont = fontBold;
		}
		
		titleTextComp.text = _titleText;
		
		inputComp.defaultText = _prefilledText;
		inputComp.keyboardType = _keyboardType;
		
		buttonComp1.labelComp.text 	= _button1Text;
		inputComp.characterLimit 	= _charLimit;
	
		cancelButtonClicked = _cancelButtonClicked;
		button1ClickedInput	= _button1Clicked;
	}
	
	public void InputPrompt(
		string _thumbnailPath,
		string _titleText,
		Action _cancelButtonClicked,
		
		string _button1Text,
		Action<string> _button1Clicked,
		
		string _prefilledText		= " ",
		UIInput.KeyboardType _keyboardType = UIInput.KeyboardType.ASCIICapable,
		int _charLimit = 0
		)
	{
		IOManager.GetTexture(_thumbnailPath, GetTexture, 512);
		
		if(fontNormal != null)
		{
			inputComp.label.trueTypeFont = fontNormal;
		}
		
		if(fontBold != null)
		{
			titleTextComp.trueTypeFont = fontBold;
			buttonComp1.labelComp.trueTypeFont = fontBold;
		}
		
		titleTextComp.text 			= _titleText;
		buttonComp1.labelComp.text 	= _button1Text;
		
		inputComp.defaultText = _prefilledText;
		inputComp.keyboardType = _keyboardType;	
		inputComp.characterLimit 	= _charLimit;
		
	
		cancelButtonClicked = _cancelButtonClicked;
		button1ClickedInput	= _button1Clicked;
	}
	
	/// <summary>
	/// Unity defers Destroy to the end of the frame, so code that runs later in the same frame
	/// still sees the prompt.
	/// </summary>
	public void ClearPrompt()
	{
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Awake runs during PromptManager's Instantiate or SetActive, before any setup method, so the
	/// fonts are loaded by the time the setup methods check them. All three buttons share one
	/// handler and are told apart by the index they report.
	/// </summary>
	void Awake()
	{
		if(buttonComp1 != null) {buttonComp1.OnButtonClicked += HandleOnButtonClicked;}
		if(buttonComp2 != null) {buttonComp2.OnButtonClicked += HandleOnButtonClicked;}
		if(cancelButton != null) { cancelButton.OnButtonClicked += HandleOnButtonClicked;}
			
		if(Localization.Exists("fontPathNormal"))
		{
			string fontPath = Localization.Get("fontPathNormal");
			if(!string.IsNullOrEmpty(fontPath))
			{
				fontNormal = Resources.Load(fontPath) as Font;
			}
		}
		
		if(Localization.Exists("fontPathBold"))
		{
			string fontPath = Localization.Get("fontPathBold");
			if(!string.IsNullOrEmpty(fontPath))
			{
				fontBold = Resources.Load(fontPath) as Font;
			}
		}
	}
	
	/// <summary>
	/// Callback for IOManager.GetTexture; url and error are ignored, and the delivered texture is
	/// applied as is.
	/// </summary>
	private void GetTexture(Texture2D t, string url, string error)
	{
		thumbnailComp.mainTexture = t;
		AdjustThumbnail(thumbnailComp);
	}
	
	void HandleOnButtonClicked (int obj)
	{
		switch(obj)
		{
		case 0://Cancel
			if(cancelButtonClicked != null)
			{
				cancelButtonClicked();
			}
			else
			{
				Debug.LogError("cancelButtonClicked Delegate : NULL ;)");
			}
			break;
		case 1://button 1
			// The presence of inputComp decides the branch: on an input prefab the first button
			// always reports the typed text through button1ClickedInput, even if button1Clicked
			// was set.
			if(inputComp != null)
			{
				if(button1ClickedInput != null)
				{
					button1ClickedInput(inputComp.value);
				}
				else
				{
					Debug.LogError("button1ClickedInput Delegate : NULL ;)");
				}
			}
			else if(button1Clicked != null)
			{	
				button1Clicked();
			}
			else
			{	
				Debug.LogError("button1Clicked Delegate : NULL ;)");
			}			
			break;
		case 2://button 2
			if(button2Clicked != null)
			{
				button2Clicked();
			}
			else
			{
				Debug.LogError("button2Clicked Delegate : NULL ;)");
			}
			break;
		// An unknown index calls nothing but still closes the prompt.
		default:
			break;
		}
		
		// Every click closes the prompt after its callback has run. A callback that opens a new
		// prompt therefore does so while this one still exists until the end of the frame.
		ClearPrompt();
	}
	
	/// <summary>
	/// Sizes the thumbnail to 256 wide, with its height following the texture's aspect.
	/// MakePixelPerfect first sets the native size, and BasedOnWidth then derives the height from
	/// the width, so a 512×256 texture ends at 256×128.
	/// </summary>
	private void AdjustThumbnail(UITexture thumbnail)
	{
		thumbnail.MakePixelPerfect();
		thumbnail.fixedAspect = true;
		thumbnail.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		thumbnail.width = 256;
	}
}
