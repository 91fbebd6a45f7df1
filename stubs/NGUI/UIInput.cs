// Stand-in for NGUI (UIInput): a text field holding its value, placeholder, keyboard type and limit, shown
// in its label; a click opens the device keyboard (MKeyboard, the member the app's own NGUI added).
// Written from the callers in src/; see README.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum KeyboardType
	{
		Default,
		ASCIICapable,
		NumberPad,
		NamePhonePad
	}

	public UILabel label;
	public KeyboardType keyboardType = KeyboardType.Default;
	// 0 for no limit.
	public int characterLimit = 0;

	[SerializeField] string mValue = "";
	[SerializeField] string mDefaultText = "";

	// The keyboard this input opened, while it has one.
	public TouchScreenKeyboard MKeyboard { get; private set; }

	// What the user entered, cut to characterLimit.
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (characterLimit > 0 && mValue.Length > characterLimit)
				mValue = mValue.Substring(0, characterLimit);
			UpdateLabel();
		}
	}

	// Shown while the value is empty.
	public string defaultText
	{
		get { return mDefaultText; }
		set
		{
			mDefaultText = value;
			UpdateLabel();
		}
	}

	void OnClick()
	{
		MKeyboard = TouchScreenKeyboard.Open(mValue);
	}

	void UpdateLabel()
	{
		if (label != null)
			label.text = string.IsNullOrEmpty(mValue) ? mDefaultText : mValue;
	}
}
