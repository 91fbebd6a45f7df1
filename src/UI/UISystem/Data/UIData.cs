/*
 * Turns the UI configuration into a running UIManager. Create applies the parts in a fixed order:
 * view animation settings, card manager setup, standard menu data, style colors and icon scales.
 * It then adds the UIManager component to the container's GameObject and wires the container's
 * state and configuration callbacks into it. The style and icon-scale structs keep loaded resource
 * assets in static dictionaries shared by every instance, so later applications reuse the same
 * assets. Equals compares the scalar settings, the card column layout and the state element lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI.Cards;

namespace UI.UISystem.Data
{
	public struct CardData
	{
		public int maxCards;
		public bool dontAllowSharing;
		public CardColumnType[] columnTypes;
		
		/// <summary>
		/// The empty column array lets CreateCardManager loop zero times and configure the manager
		/// with bitmask 0.
		/// </summary>
		public static CardData GetDefault()
		{
			return new CardData() { columnTypes = new CardColumnType[]{} };
		}

		public void CreateCardManager(CardManager cardManager)
		{
			if(cardManager == null)
			{
				Utilities.Log.Error("CardData: CreateCardManager: Could not locate the CardManager to configure.");
				return;
			}

			// Each accepted column type sets bit (1 << value). For example, columns {0, 2} give 1
			// | 4 = 5, and a duplicate entry sets the same bit again with no effect.
			int configurationBitmask = 0;
			foreach(var columnType in this.columnTypes)
			{
				// This catches integers cast into the enum that no member names; such entries are
				// logged and skipped.
				if(!Enum.IsDefined(typeof(CardColumnType), columnType))
				{
					Utilities.Log.Warning(string.Format("CardData: CreateCardManager: CardColumnType \"{0}\" is not defined.", columnType));
					continue;
				}

				// Only values 0 through 3 get a bit, so the mask stays within the low four bits.
				if((int)columnType < 0 || (int)columnType > 3)
				{
					Utilities.Log.Warning(string.Format("CardData: CreateCardManager: CardColumnType \"{0}\" is not allowed.", columnType));
					continue;
				}

				configurationBitmask = configurationBitmask | (1 << (int)columnType);
			}

			cardManager.Configure(this.maxCards, configurationBitmask, this.dontAllowSharing);
		}
	}

	public struct IconScaleData
	{
		public Dictionary<string, float> values;

		/// <summary>
		/// The cache is keyed by full resource path and shared by all IconScaleData values, so each
		/// style asset is loaded at most once per run.
		/// </summary>
		[Newtonsoft.Json.JsonIgnore]
		static readonly Dictionary<string, UI.AppMenu.Styles.UXAppIconStyle> styleGroupObjs = new Dictionary<string, UI.AppMenu.Styles.UXAppIconStyle>();

		public static IconScaleData GetDefault()
		{
			return new IconScaleData() { values = new Dictionary<string, float>() };
		}

		public void ApplySerilization()
		{
			foreach( var value in this.values )
			{
				ApplyIconScale( value );
			}
		}
		
		private static void ApplyIconScale( KeyValuePair<string, float> style )
		{
			// A key such as "Small" resolves to "_AppMenu/_Styles/_IconScales/Small" under a
			// Resources folder.
			var path = string.Format("_AppMenu/_Styles/_IconScales/{0}", style.Key);
			var app = styleGroupObjs.ContainsKey (path) ? styleGroupObjs [path] : null;
			if(app == null)
			{
				app = Resources.Load<UI.AppMenu.Styles.UXAppIconStyle> ( path );
				// A failed load is not cached, so the next application tries Resources.Load again
				// for the same path.
				if(app == null)
				{
					Utilities.Log.Error (string.Format ("IconScaleData: ApplySerilization: Could not locate the UXAppIconStyle at the resource path \"{0}\".", path));
					return;
				}
				styleGroupObjs.Add(path, app);
			}

			// The scale is written onto the loaded asset itself, so it applies to everything that
			// uses that style asset.
			app.scale = style.Value;

			app.OnValidate ();

		}
	}

	public struct StyleData
	{
		private const string stylePath = "_AppMenu/_Styles/appStyle";
		public Dictionary<string, Color> colors;
		public Dictionary<string, string> fonts;


		[Newtonsoft.Json.JsonIgnore]
		static readonly Dictionary<string, UI.AppMenu.Styles.AppStyleGroup> styleGroupObjs = new Dictionary<string, UI.AppMenu.Styles.AppStyleGroup>();

		public static StyleData GetDefault()
		{
			return new StyleData() { colors = new Dictionary<string, Color>(), fonts = new Dictionary<string, string>() };
		}

		public void ApplySerilization()
		{
			// Only one group path exists, so this cache holds at most one entry.
			var appStyleGroupObj = styleGroupObjs.ContainsKey (stylePath) ? styleGroupObjs [stylePath] : null;
			if(appStyleGroupObj == null)
			{
				appStyleGroupObj = Resources.Load<UI.AppMenu.Styles.AppStyleGroup> ( stylePath );
				if(appStyleGroupObj == null)
				{
					Utilities.Log.Error (string.Format ("StyleData: ApplySerilization: Could not locate the AppStyleGroup at the resource path \"{0}\".", stylePath));
					return;
				}
				styleGroupObjs.Add(stylePath, appStyleGroupObj);
			}

			ApplyColors(appStyleGroupObj);
		}

		void ApplyColors(UI.AppMenu.Styles.AppStyleGroup styleGroupObj)
		{
			foreach(var entry in this.colors)
			{
				// Keys that the style group does not define are skipped without a log message.
				if(!styleGroupObj.colors.ContainsKey(entry.Key))
				{
					continue;
				}

				var resourceColor = styleGroupObj.colors[entry.Key];

				// This is an exact type match, so a subclass of UXWidgetStyle is also logged and
				// skipped.
				if(resourceColor.GetType() != typeof(UXWidgetStyle))
				{
					Utilities.Log.Error(string.Format("StyleData: ApplySerilization: The serilized object in the colors of AppStyleGroup \"{0}\" is not a UXWidgetStyle but a {1}.", stylePath, resourceColor.GetType()));
					continue;
				}

				var uxStyle = (UXWidgetStyle)resourceColor;
				uxStyle.color = entry.Value;
				// Serialized colors use a 0 to 255 range and are scaled to Unity's 0 to 1 range;
				// for example, r = 128 becomes about 0.502. Alpha is not scaled, so it is used as
				// serialized.
				uxStyle.color.r *= 1f / 255f;
				uxStyle.color.g *= 1f / 255f;
				uxStyle.color.b *= 1f / 255f;

				uxStyle.OnValidate();
			}
		}
	}

	public class UIData : ManagerDataBase
	{
		public Dictionary<string, List<string>> states;
		
		public string introState = UIManager.MENU_STATE_INTRO;
		public bool introEnabled;
		public string splashState = UIManager.MENU_STATE_SPLASH;
		public bool splashEnabled;
		public string mainmenuState = UIManager.MENU_STATE_STANDARDMENU;
		public bool forceIntro = false;
		
		public bool introPageOneAllowed = false;

		public string privacyPolicy = "http://company.example/privacy-policy/";

		public string defaultAnimationClipPath;

		StyleData styleData = StyleData.GetDefault();
		CardData cardData = CardData.GetDefault();
		IconScaleData iconScale = IconScaleData.GetDefault();
		UI.AppMenu.StandardMenu.Data standardMenuData = new UI.AppMenu.StandardMenu.Data();

		public UIData () {}
		
		/// <summary>
		/// Settings that this constructor does not take (forceIntro, introPageOneAllowed,
		/// privacyPolicy, the animation clip path and the style data) keep their field defaults.
		/// </summary>
		public UIData (Dictionary<string, List<string>> states, string introState, bool introEnabled, string splashState, bool splashEnabled, 
			string mainmenuState, CardData cardData)
		{
			this.states = states;
			this.introState = introState;
			this.introEnabled = introEnabled;
			this.splashState = splashState;
			this.splashEnabled = splashEnabled;
			this.mainmenuState = mainmenuState;
			this.cardData = cardData;
		}

		/// <summary>
		/// The view settings and the card manager are configured before the UIManager exists. The
		/// UIManager is created last, receives the states and flags, and is registered for
		/// application state changes.
		/// </summary>
		public override ConfigurationBase Create(ApplicationManager container)
		{
			InitializeViewSettings();
			cardData.CreateCardManager(container.CardManager);

			standardMenuData.Init();
			this.styleData.ApplySerilization();

			this.iconScale.ApplySerilization();

			// Allowing intro page one gives filter 0; otherwise the filter is 1.
			int introPageFilter = introPageOneAllowed ? 0 : 1;

			UIManager uiManager = container.gameObject.AddComponent<UIManager>();
			uiManager.Init (states, introState, introEnabled, splashState, splashEnabled, mainmenuState, forceIntro, introPageFilter, privacyPolicy);
			container.RegisterChangedApplicationState(uiManager.HandleChangedApplicationState);
			uiManager.SetApplyConfigurationDelegate(container.ApplyConfiguration);
			uiManager.SetReloadConfigurationDelegate(container.ReloadConfiguration);
			uiManager.SetApplicationChangeDelegate(container.ChangeState);
			return uiManager;
		}

		public override bool Equals (object obj)
		{
			UIData other = obj as UIData;
			if (other == null)
			{
				return false;
			}

			if (this.introState != other.introState ||
				this.introEnabled != other.introEnabled ||
				this.splashState != other.splashState ||
				this.splashEnabled != other.splashEnabled ||
				this.mainmenuState != other.mainmenuState ||
				this.forceIntro != other.forceIntro ||
				this.introPageOneAllowed != other.introPageOneAllowed ||
				this.privacyPolicy != other.privacyPolicy ||
				this.cardData.maxCards != other.cardData.maxCards ||
				this.defaultAnimationClipPath != other.defaultAnimationClipPath)
			{
				return false;
			}

			if (this.states.Count != other.states.Count)
			{
				return false;
			}

			if(this.cardData.columnTypes.Length != other.cardData.columnTypes.Length)
			{
				return false;
			}

			for(int i = 0; i < this.cardData.columnTypes.Length; ++i)
			{
				if(this.cardData.columnTypes[i] != other.cardData.columnTypes[i])
				{
					return false;
				}
			}

			foreach(string stateName in this.states.Keys)
			{
				// Lists are compared element by element only when they are different instances. A key
				// missing in other, or a null list on one side only, makes the data unequal.
				if (!other.states.ContainsKey(stateName) || (this.states[stateName] == null) != (other.states[stateName] == null))
				{
					return false;
				}

				if (this.states[stateName] != other.states[stateName])
				{
					if(this.states[stateName].Count != other.states[stateName].Count)
					{
						return false;
					}

					for(int i = 0; i < this.states[stateName].Count; i++)
					{
						if (this.states[stateName][i] != other.states[stateName][i])
						{
							return false;
						}
					}
				}
			}
			
			return true;
		}

		private void InitializeViewSettings()
		{
			// A null or empty path skips view setup entirely. A path whose clip cannot be loaded
			// logs an error and leaves ViewSettings uninitialized.
			if (this.defaultAnimationClipPath != null &&
			    this.defaultAnimationClipPath.Length > 0)
			{
				UnityEngine.AnimationClip anim = UnityEngine.Resources.Load<UnityEngine.AnimationClip> (defaultAnimationClipPath);
				if (anim != null)
				{
					ViewSettings.Init(anim);
				}
				else
				{
					Utilities.Log.Error(string.Format("UIData: Create: Could not locate an animation clip at \"{0}\".", defaultAnimationClipPath));
				}
			}
		}
	}
}
