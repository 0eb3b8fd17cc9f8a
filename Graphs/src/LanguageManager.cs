using UnityEngine;
using System.Collections;

/// <summary>
/// Language manager.
/// Loads in the currently chosen language file containing all typed
/// strings in the game in this language.
/// </summary>
public class LanguageManager
{
	// Language manager is a singleton
	private static LanguageManager _instance;
	
	private TMPro.TextMeshProFont _tmProJapanese;
	private UIFont _uiFontJapanese;
	
	// Language json
	private Hashtable _json;

	/// <summary>
	/// Loads the saved language, defaulting to English, and the Japanese fonts for both text
	/// systems.
	/// </summary>
	public LanguageManager()
	{
        LoadLanguageFile( UserPrefs.GetString( "Language", "English" ));
		_tmProJapanese = Resources.Load("Fonts/rounded-mgenplus-2pp-regular SDF") as TMPro.TextMeshProFont;
		// Throws if the NGUI Japanese font prefab is missing.
		_uiFontJapanese = (Resources.Load("Fonts/japanese_font_ngui") as GameObject).GetComponent<UIFont>();
	}

	// Instance property
	public static LanguageManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new LanguageManager();
			
			return _instance;
		}
	}

	// Destructor
	~LanguageManager()
	{
		_instance = null;
	}

	public TMPro.TextMeshProFont TMProJapanese { get { return _tmProJapanese; } }
	public UIFont UIFontJapanese { get { return _uiFontJapanese; } }

	public void LanguageChanged(string language)
	{
        // Saves before loading so Translator, which reads the saved language, sees the new one
        // when the event fires.
        UserPrefs.SetString("Language", language);
		LoadLanguageFile(language);
		EventManager.LanguageChanged();
	}

	private void LoadLanguageFile(string language)
	{
        Object languageFile = Resources.Load( "Language/" + language );

        if (languageFile == null)
        {
            Debug.LogError("Language file for " + language + " does not exist.");
            // A missing file keeps the previous strings.
            return;
        }

        TextAsset textAsset = languageFile as TextAsset;

        if (textAsset)
        {
            _json = JSON.JsonDecode(textAsset.text) as Hashtable;
            
        }

		// The decoded table is kept, so the asset can be unloaded.
		Resources.UnloadAsset(languageFile);
	}

	/// <summary>
	/// Gets the text for identifier.
	/// </summary>
	/// <returns>The text for identifier.</returns>
	/// <param name="id">Identifier.</param>
	public string GetTextForId(string id)
	{
        // Missing IDs log an error and show the ID itself as the text.
        if (_json == null || _json[id] == null)
        {
            Debug.LogError("String for ID: " + id + " is non existent.");
            return id;
        }

        return _json[id] as string;
	}
}
