/*
 * Holds the game's tunable constants as static fields and the player's audio, language and balance
 * preferences as instance fields, on one scene object kept across scene loads. Awake fills the
 * statics from the bundled settings JSON, then overlays the player's saved file, then builds the
 * list of allowed screen resolutions. Start, which runs later, pushes the loaded volumes and
 * language out to SoundManager and Localization. SoundManager reaches the instance fields through
 * the lazily found instance property. The setters change a preference at runtime, and SaveSettings
 * writes the file that LoadUserSettings reads.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;

public class SettingsManager : MonoBehaviour {
	// Allowed resolutions, e.g. 1024x600
	public static List<Resolution> allowedResolutions = new List<Resolution>();

	[Header("Global defaults")]
	public static int minPlayers = 1;
	public static int maxPlayers = 4;

	public static int dicesSides = 6;
	public static int dicesCacheSize = 3;

	/// <summary>
	/// Used until the settings JSON has an autosaveCells array, which replaces the whole list
	/// instead of merging into it.
	/// </summary>
	public static List<int> autosaveCells = new List<int>() { 0, 23, 47, 71 };

	public static float fadeInOutSpeed = 0.3f;

	public static float cellDelay = 0.1f;
	public static int cellsCountInMonth = 8;

	public static int attempsBackToWork = 3;

	public static int timeFree = 200; // max free time
	public static int timeMin = -100; // min free time

	public static int moneyForWin = 5000000; // zero cachflow
	public static int totalMoneyForWin = 10000000;
	public static int assetsForWin = 100000000;

	public static float marketOpportunityDefaultPtice = 0.05f;

	public static string settingsFilename = "settings.dat";

	public static float blurOffsetMinMax = 0.25f;
	public static float blurOffsetEmotional = 0.15f;
	public static float blurOffsetRational = 0.15f;

	public static float marketPriceOffsetBusiness = 0.5f;
	public static float marketPriceOffsetRealty = 0.25f;
	public static float marketPriceOffsetOther = 0.5f;

	public static float basketDefaultPercent = 0.23f;
	public static int basketMinSize = 3500;

	// Variables
	public static int variableValueMin = 0;
	public static int variableValueMax = 100;
	public static int workUntilSuccessLevel = 1;
	/// <summary>
	/// Empty until the settings JSON supplies successCashflow and successMoney arrays; each number
	/// is truncated to int.
	/// </summary>
	public static List<int> successCashflow = new List<int>();
	public static List<int> successMoney = new List<int>();

	// Actions
	public static int actionInterval = 2;
	public static int chanceFired = 5;
	public static int chanceUp = 33;
	public static int chanceDown = 17;
	public static int chanceWork = 100; // chance to return to work after batankrupcy

	// Game Mood
	public static int moodBase = 50;
	public static int moodMax = 100;
	public static int moodMonthlyStep = 10;
	public static int moodEducational = 10;
	public static int moodRealty = 10;
	public static int moodBusiness = 10;
	public static int moodBusinessUpgrade = 10;
	public static int moodSale = 10;
	public static float salePercentForMood = 0.8f;
	public static int moodFailure = -20;
	public static int moodBoostUp = 10;
	public static int moodBoostDown = -20;
	public static int moodResign = 10;
	public static int moodFired = -30;
	/// <summary>
	/// Starts empty and is filled from the moodTimeBonuses object in the settings JSON, with keys
	/// and values parsed from strings.
	/// </summary>
	public static Dictionary<int, int> moodTimeBonuses = new Dictionary<int, int>();

	public static Dictionary<string, string> colorTags = new Dictionary<string, string>();

	// UI Labels
	public static string kMoney = "money";
	public static string kIncome = "income";
	public static string kExpense = "expense";
	public static string kCashflow = "cashflow";
	public static string kSuccess = "success";
	public static string kTime = "time";
	public static string kHourPrice = "hourPrice";
	public static string kCellIndex = "cell";
	public static string kYearsPassed = "year";
	public static string kMood = "mood";

	public static string kByeWork = "byeByeFuckingWork";
	public static string kAfterFired = "afterFiredFromWork";

	/// <summary>
	/// These three identifiers are lowercased when loaded from JSON, so code comparing against them
	/// receives lowercase text.
	/// </summary>
	public static string businessPlanVar = "биплан"; // чтобы не хардкодить 
	public static string realtyCardID = "недвижимость";
	public static string mutualFundCardID = "пиф";
	public static string reportUrl; // where IssueReporter sends reports

	public static float realtyRoundFactor = 10;

	public static int graphStepsX = 20;
	public static int graphStepsY = 10;

	public static float stockDefaultOffsetDown = 0.05f;
	public static float stockDefaultOffsetUp = 0.1f;
	public static float stockDefaultChance = 0.2f;
	public static float stockRandomTrendFactorMin = 2f;
	public static float stockRandomTrendFactorMax = 5f;
	/// <summary>
	/// Each read of stockSharpSmoothDeep draws a fresh value between default minus offset and
	/// default plus offset. With 3.5 and 1.5 that is 2 to 5. Both fields are private but can still
	/// be overwritten from the settings JSON.
	/// </summary>
	private static float stockDefaultSharpSmoothDeep = 3.5f;
	private static float stockSharpSmoothDeepOffset = 1.5f;
	public static float stockSharpSmoothDeep
	{
		get
		{
			return UnityEngine.Random.Range(stockDefaultSharpSmoothDeep - stockSharpSmoothDeepOffset, stockDefaultSharpSmoothDeep + stockSharpSmoothDeepOffset);
		}
	}
	public static int shortPositionDuration = 6;
	public static int stockMaxPrice = -10;

	public static int cashflowEdge = 7500;
	public static int moneyEdgeL = 100000;
	public static int moneyEdgeM = 1000000;
	public static int moneyEdgeH = 5000000;
	public static int timeEdgeL = 20;
	public static int timeEdgeM = 50;
	public static int timeEdgeH = 200;

	// Loans
	public static int loanSumMin = 10000;
	public static int loanSumMax = 250000;
	public static int loanYearsMin = 1;
	public static int loanYearsMax = 3;
	public static float loanRoundFactor = 10;
	public static float loanPercent = 0.2f;

	// Deposits
	public static float depositShortPercent = 0.05f;
	public static float depositLongPercent = 0.1f;

	private static SettingsManager _instance;

	[Header("Custom settings")]
	public float soundVolume = 1;
	public float envVolume = 1;
	public float musicVolume = 1;
	/// <summary>
	/// Replaced in Awake, either from the saved file or, if there is none, with "ru" for a Russian
	/// system language and "en" for any other.
	/// </summary>
	public string currentLanguage = "ru";
	public bool autoBalance = false;
	public bool notifEventIgnore = false;
	/// <summary>
	/// The first read searches the scene with FindObjectOfType and caches the result. It returns
	/// null while no SettingsManager exists and searches again on each read until one does.
	/// </summary>
	public static SettingsManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = GameObject.FindObjectOfType<SettingsManager>();
			}
			return _instance;
		}
	}
	/// <summary>
	/// Defaults load first so that the saved user file can override the volume and autoBalance keys
	/// the defaults may also set. Localization is loaded only when it holds no languages yet.
	/// </summary>
	void Awake()
	{
		DontDestroyOnLoad(this.transform.gameObject);
		LoadDefaultSettings();
		LoadUserSettings();
		if (Localization.languages.Count == 0)
			Localization.LoadLocalization();
		allowedResolutions.Clear();
		foreach (Resolution resolution in Screen.resolutions)
		{
			if (resolution.width >= 1024 && resolution.height >= 600)
			{
				allowedResolutions.Add(resolution);
			}
		}
		// Fallback when no display mode reaches 1024x600: it keeps currentResolution's other
		// values but takes the window's width and height.
		if (allowedResolutions.Count == 0)
		{
			Resolution newResolution = Screen.currentResolution;
			newResolution.width = Screen.width;
			newResolution.height = Screen.height;
			allowedResolutions.Add(newResolution);
		}
	}

	/// <summary>
	/// Start runs after Awake, so the values applied here are the loaded ones.
	/// SoundManager.instance must exist by now, because the environment and music setters call it.
	/// </summary>
	void Start()
	{
		SetSoundVolume(soundVolume);
		SetEnvironmentVolume(envVolume);
		SetMusicVolume(musicVolume);
		SetLanguage(currentLanguage);
	}

	/// <summary>
	/// Serializes a new SavedSettings with JsonUtility to settingsFilename under
	/// persistentDataPath, replacing any existing file there.
	/// </summary>
	public void SaveSettings()
	{
		SavedSettings data = new SavedSettings();
		File.WriteAllText(Application.persistentDataPath + "/" + settingsFilename, JsonUtility.ToJson(data));
	}

	/// <summary>
	/// Loads the Database/settings text asset, strips comments with Helpers.RemoveComments and
	/// parses it. If the root is not an object, only a log line is written and every static keeps
	/// its initializer.
	/// </summary>
	private void LoadDefaultSettings()
	{
		TextAsset rawSettings = Resources.Load("Database/settings") as TextAsset;
		JSONObject loadedSettings = new JSONObject(Helpers.RemoveComments(rawSettings.text), -2, false, false);
		if (loadedSettings.IsObject)
		{
			ParseSettingsFromJSONObject(loadedSettings);
		}
		else
		{
			Debug.Log("settings.json: root data is not object");
		}
	}

	/// <summary>
	/// Walks keys and values as parallel lists in order, so a key that appears twice, or again
	/// inside a nested object, ends with the last value read. Numbers arrive as float and int
	/// fields truncate toward zero, e.g. 2.9 gives 2 and -2.9 gives -2. Keys named "comment" are
	/// skipped. A key that matches no field is recursed into when its value is an object; otherwise
	/// it only logs a warning.
	/// </summary>
	private void ParseSettingsFromJSONObject(JSONObject jsonData)
	{
		for (int i = 0; i < jsonData.list.Count; i++)
		{
			string key = jsonData.keys[i];
			JSONObject jsonObj = jsonData.list[i];
			if (key == "comment")
				continue;
			// Top-level simple variables
			if (key == "minPlayers")
				minPlayers = (int)jsonObj.f; else
			if (key == "maxPlayers")
				maxPlayers = (int)jsonObj.f; else
			if (key == "dicesSides")
				dicesSides = (int)jsonObj.f; else
			if (key == "dicesCacheSize")
				dicesCacheSize = (int)jsonObj.f; else
			// Game loop variables
			if (key == "timeFree")
				timeFree = (int)jsonObj.f; else
			if (key == "timeMin")
				timeMin = (int)jsonObj.f; else
			if (key == "moneyForWin")
				moneyForWin = (int)jsonObj.f; else
			if (key == "totalMoneyForWin")
				totalMoneyForWin = (int)jsonObj.f; else
			if (key == "assetsForWin")
				assetsForWin = (int)jsonObj.f; else
			if (key == "attempsBackToWork")
				attempsBackToWork = (int)jsonObj.f; else

			// Market price variables
			if (key == "blurOffsetMinMax")
				blurOffsetMinMax = jsonObj.f; else
			if (key == "blurOffsetEmotional")
				blurOffsetEmotional = jsonObj.f; else
			if (key == "blurOffsetRational")
				blurOffsetRational = jsonObj.f; else
			if (key == "fadeInOutSpeed")
				fadeInOutSpeed = jsonObj.f; else
			if (key == "cellDelay")
				cellDelay = jsonObj.f; else
			if (key == "actionInterval")
				actionInterval = (int)jsonObj.f; else
			if (key == "marketOpportunityDefaultPtice")
				marketOpportunityDefaultPtice = jsonObj.f; else
			if (key == "marketPriceOffsetBusiness")
				marketPriceOffsetBusiness = jsonObj.f; else
			if (key == "marketPriceOffsetRealty")
				marketPriceOffsetRealty = jsonObj.f; else
			if (key == "marketPriceOffsetOther")
				marketPriceOffsetOther = jsonObj.f; else
			// Basket variables
			if (key == "basketDefaultPercent")
				basketDefaultPercent = jsonObj.f; else
			if (key == "basketMinSize")
				basketMinSize = (int)jsonObj.f; else
			// Variables
			if (key == "variableValueMin")
				variableValueMin = (int)jsonObj.f; else
			if (key == "variableValueMax")
				variableValueMax = (int)jsonObj.f; else
			if (key == "workUntilSuccessLevel")
				workUntilSuccessLevel = (int)jsonObj.f; else
			// Actions
			if (key == "chanceUp")
				chanceUp = (int)jsonObj.f; else
			if (key == "chanceDown")
				chanceDown = (int)jsonObj.f; else
			if (key == "chanceFired")
				chanceFired = (int)jsonObj.f; else
			if (key == "chanceWork")
				chanceWork = (int)jsonObj.f; else

			// User settings
			if (key == "soundVolume")
				soundVolume = jsonObj.f; else
			if (key == "envVolume")
				envVolume = jsonObj.f; else
			if (key == "musicVolume")
				musicVolume = jsonObj.f; else
			if (key == "autoBalance")
				autoBalance = jsonObj.b; else

			// Loans
			if (key == "loanSumMin")
				loanSumMin = (int)jsonObj.f; else
			if (key == "loanSumMax")
				loanSumMax = (int)jsonObj.f; else
			if (key == "loanYearsMin")
				loanYearsMin = (int)jsonObj.f; else
			if (key == "loanYearsMax")
				loanYearsMax = (int)jsonObj.f; else
			if (key == "loanRoundFactor")
				loanRoundFactor = jsonObj.f; else
			if (key == "loanPercent")
				loanPercent = jsonObj.f; else

			// Deposits
			if (key == "depositShortPercent")
				depositShortPercent = jsonObj.f; else
			if (key == "depositLongPercent")
				depositLongPercent = jsonObj.f; else
			if (key == "graphStepsX")
				graphStepsX = (int)jsonObj.f; else
			if (key == "graphStepsY")
				graphStepsY = (int)jsonObj.f; else
			if (key == "realtyRoundFactor")
				realtyRoundFactor = jsonObj.f; else
			if (key == "stockDefaultOffsetDown")
				stockDefaultOffsetDown = jsonObj.f; else
			if (key == "stockDefaultOffsetUp")
				stockDefaultOffsetUp = jsonObj.f; else
			if (key == "stockDefaultChance")
				stockDefaultChance = jsonObj.f; else
			if (key == "stockRandomTrendFactorMin")
				stockRandomTrendFactorMin = jsonObj.f; else
			if (key == "stockRandomTrendFactorMax")
				stockRandomTrendFactorMax = jsonObj.f; else
			if (key == "stockDefaultSharpSmoothDeep")
				stockDefaultSharpSmoothDeep = jsonObj.f; else
			if (key == "stockSharpSmoothDeepOffset")
				stockSharpSmoothDeepOffset = jsonObj.f; else
			if (key == "shortPositionDuration")
				shortPositionDuration = (int)jsonObj.f; else
			if (key == "stockMaxPrice")
				stockMaxPrice = (int)jsonObj.f; else
			
			if (key == "businessPlanVar")
				businessPlanVar = jsonObj.str.ToLower(); else
			if (key == "realtyCardID")
				realtyCardID = jsonObj.str.ToLower(); else
			if (key == "mutualFundCardID")
				mutualFundCardID = jsonObj.str.ToLower(); else
			if (key == "reportUrl")
				reportUrl = jsonObj.str; else

			// Variable limitations
			if (key == "moodBase")
				moodBase = (int)jsonObj.f; else
			if (key == "moodMonthlyStep")
				moodMonthlyStep = (int)jsonObj.f; else
			if (key == "moodEducational")
				moodEducational = (int)jsonObj.f; else
			if (key == "moodRealty")
				moodRealty = (int)jsonObj.f; else
			if (key == "moodBusiness")
				moodBusiness = (int)jsonObj.f; else
			if (key == "moodBusinessUpgrade")
				moodBusinessUpgrade = (int)jsonObj.f; else
			if (key == "moodSale")
				moodSale = (int)jsonObj.f; else
			if (key == "salePercentForMood")
				salePercentForMood = jsonObj.f; else
			if (key == "moodFailure")
				moodFailure = (int)jsonObj.f; else
			if (key == "moodBoostUp")
				moodBoostUp = (int)jsonObj.f; else
			if (key == "moodBoostDown")
				moodBoostDown = (int)jsonObj.f; else
			if (key == "moodResign")
				moodResign = (int)jsonObj.f; else
			if (key == "moodFired")
				moodFired = (int)jsonObj.f; else
			if (key == "cashflowEdge")
				cashflowEdge = (int)jsonObj.f; else
			if (key == "moneyEdgeL")
				moneyEdgeL = (int)jsonObj.f; else
			if (key == "moneyEdgeM")
				moneyEdgeM = (int)jsonObj.f; else
			if (key == "moneyEdgeH")
				moneyEdgeH = (int)jsonObj.f; else
			if (key == "timeEdgeL")
				timeEdgeL = (int)jsonObj.f; else
			if (key == "timeEdgeM")
				timeEdgeM = (int)jsonObj.f; else
			if (key == "timeEdgeH")
				timeEdgeH = (int)jsonObj.f; else

			if (key == "moodTimeBonuses")
			{
				// Keys and values are parsed as ints, and a string that fails to parse becomes 0
				// without raising. Two keys that parse to the same number, such as "5" and "05",
				// make Add throw.
				Dictionary<string, string> tmpDict = jsonObj.ToDictionary();
				moodTimeBonuses = new Dictionary<int, int>();
				foreach (string tmpKey in tmpDict.Keys)
				{
					int k = 0;
					int.TryParse(tmpKey, out k);
					int v = 0;
					int.TryParse(tmpDict[tmpKey], out v);
					moodTimeBonuses.Add(k, v);
				}
			} else
			if (key == "colorTags")
			{
				// A pair is kept only when both key and value are non-empty. The dictionary is
				// rebuilt, so tags missing from this object disappear.
				Dictionary<string, string> tmpDict = jsonObj.ToDictionary();
				colorTags = new Dictionary<string, string>();
				foreach (string tmpKey in tmpDict.Keys)
				{
					string tmpValue = tmpDict[tmpKey];
					if (tmpKey != string.Empty && tmpDict[tmpKey] != string.Empty)
					{
						colorTags.Add(tmpKey, tmpValue);
					}
				}
			} else
			// Game loop variables
			if (key == "autosaveCells")
			{
				// Each list is rebuilt from the JSON array, so an empty array leaves an empty
				// list.
				autosaveCells = new List<int>();
				foreach (JSONObject stat in jsonObj.list)
				{
					autosaveCells.Add((int)stat.f);
				}
			} else
			// Variables
			if (key == "successCashflow")
			{
				successCashflow = new List<int>();
				foreach (JSONObject stat in jsonObj.list)
				{
					successCashflow.Add((int)stat.f);
				}
			} else
			if (key == "successMoney")
			{
				successMoney = new List<int>();
				foreach (JSONObject stat in jsonObj.list)
				{
					successMoney.Add((int)stat.f);
				}
			} else

			// Nested JSON Object
			if (jsonObj.IsObject) {
				// Recursion writes into the same flat set of fields, so a nested key acts exactly
				// like a top-level one.
				ParseSettingsFromJSONObject(jsonObj);
			} else {
				Debug.LogWarning("settings.json: unknown key '" + key + "'");
			}
		}
	}

	/// <summary>
	/// Only autoBalance, the three volumes and the language come from the saved file. Without a
	/// file, the volumes and autoBalance keep whatever the defaults set.
	/// </summary>
	private void LoadUserSettings()
	{
		if (File.Exists(Application.persistentDataPath + "/" + settingsFilename))
		{
			SavedSettings data = JsonUtility.FromJson<SavedSettings>(File.ReadAllText(Application.persistentDataPath + "/" + settingsFilename));
			autoBalance = data.autoBalance;
			soundVolume = data.soundVolume;
			envVolume = data.envVolume;
			musicVolume = data.musicVolume;
			currentLanguage = data.currentLanguage;
		} else 
		{
			currentLanguage = (Application.systemLanguage == SystemLanguage.Russian)
				? "ru"
				: "en";
		}
	}

	/// <summary>
	/// Only stores the value. SoundManager reads soundVolume as each effect starts, so sounds
	/// already playing keep their old volume.
	/// </summary>
	public void SetSoundVolume(float volume)
	{
		soundVolume = volume;
	}

	/// <summary>
	/// Forwards the value to SoundManager, which pauses the ambient source at zero.
	/// </summary>
	public void SetEnvironmentVolume(float volume)
	{
		envVolume = volume;
		SoundManager.instance.SetEnvironmentVolume(volume);
	}

	/// <summary>
	/// Forwards the value to SoundManager, where zero also cancels the scheduled switch to the next
	/// song.
	/// </summary>
	public void SetMusicVolume(float volume)
	{
		musicVolume = volume;
		SoundManager.instance.SetMusicVolume(volume);
	}

	/// <summary>
	/// A zero width or height selects the current screen resolution. The screen and camera change
	/// only when the size differs from the window's, and the fullscreen mode is kept. UI positions
	/// are reset in both cases.
	/// </summary>
	public void SetResolution(Resolution resolution)
	{
		if (resolution.width == 0 || resolution.height == 0)
			resolution = Screen.currentResolution;
		if (resolution.width != Screen.width || resolution.height != Screen.height)
		{
			Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
			// Update camera settings
		    GameManager.instance.GetComponent<CameraMovement>().UpdateCameraSettings(resolution.width, resolution.height);
		}
		UIManager.instance.ResetPositions();
	}

	/// <summary>
	/// Keeps the current window size and changes only the fullscreen flag.
	/// </summary>
	public void SetFullscreen(bool fullscreen)
	{
		Screen.SetResolution(Screen.width, Screen.height, fullscreen);
	}

	/// <summary>
	/// Accepts any string; no check is made here that Localization has that language.
	/// </summary>
	public void SetLanguage(string lang)
	{
		currentLanguage = lang;
		Localization.UpdateLanguageForAllItems();
	}

	/// <summary>
	/// Linear scan over colorTags with exact, case-sensitive matching. An absent tag, including one
	/// dropped at load for an empty value, gives "FFFFFF". E.g. with {"gold":"A0A0A0"}, "gold"
	/// returns "A0A0A0" but "Gold" returns "FFFFFF".
	/// </summary>
	public static string HexColorForTag(string tag)
	{
		string result = "FFFFFF";
		foreach (string key in colorTags.Keys)
		{
			if (key == tag)
			{
				result = colorTags[key];
				break;
			}
		}
		return result;
	}
}
