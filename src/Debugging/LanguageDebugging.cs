/*
 * Exposes an editable language name, defaulting to the English enum name.
 */
using UnityEngine;

namespace Debugging
{
	public class LanguageDebugging : MonoBehaviour
	{
		public string languageOverride = SystemLanguage.English.ToString ();

	}
}
