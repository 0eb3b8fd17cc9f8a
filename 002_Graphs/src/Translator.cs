using UnityEngine;
using System.Linq;
using AdvancedInspector;

/// <summary>
/// Translator.
/// Retreieves the string from the correct language file.
/// </summary>
[AdvancedInspector.AdvancedInspectorAttribute]
public class Translator : MonoBehaviour
{

    // The ID of the string to retrieve.
    [SerializeField, Inspect] private string id;

    // Container for NGUI label object
    private TMPro.TextMeshProFont _tmProInitialFont;
    private UIFont _uiLabelInitialFont;

    private UILabel _uiLabel;
    private TMPro.TextMeshPro _tmProLabel;

    [SerializeField, Inspect] private bool _translate = true;

	private bool changed = true;
	private string lastLanguage = "English";
	/// <summary>
	/// Switching between these groups scales font size: 80% entering Japanese, back by 100/80
	/// leaving it.
	/// </summary>
	private string[] side0 = new string[] { "English", "Spanish" };
	private string[] side1 = new string[] { "Japanese" };
	

    // Initial load - get the NGUI label
    void Awake()
    {
        _uiLabel = GetComponent<UILabel>();
        _tmProLabel = GetComponent<TMPro.TextMeshPro>();

        if( _tmProLabel )
		{
            _tmProInitialFont = _tmProLabel.font;
		}
        else if( _uiLabel ) 
		{
			_uiLabelInitialFont = _uiLabel.bitmapFont;
		}
    }

    // Initial load - register for notification and localize UI
    void OnEnable()
    {
        // Refreshes first, since the language may have changed while disabled.
        LanguageChanged();
        EventManager.LanguageChangedEvent += LanguageChanged;
    }

    void OnDisable()
    {
        EventManager.LanguageChangedEvent -= LanguageChanged;
    }

    public void LanguageChanged()
    {
        // Marks a switch across groups; English to Spanish keeps the size.
        if ((side0.Contains(lastLanguage) && side1.Contains(UserPrefs.GetString("Language", string.Empty)))
			|| (side1.Contains(lastLanguage) && side0.Contains(UserPrefs.GetString("Language", string.Empty))))
		{
			changed = false;
		}
		
		lastLanguage = UserPrefs.GetString("Language", string.Empty);

        if (UserPrefs.GetString("Language", string.Empty) == "Japanese")
		{
			if( _tmProLabel )
			{
				_tmProLabel.font = LanguageManager.Instance.TMProJapanese;

				if (!changed) 
				{
					_tmProLabel.fontSize = (_tmProLabel.fontSize * 80f) / 100f;
				}


			}
			else if( _uiLabel )
			{
				_uiLabel.bitmapFont = LanguageManager.Instance.UIFontJapanese;
			
				if( !changed )
				{
					// Integer maths truncates, so repeated round trips can shrink NGUI sizes, such
					// as 25 to 20 to 25 but 13 to 10 to 12.
					_uiLabel.fontSize = ( _uiLabel.fontSize * 80 ) / 100;	
				}

				
			}
		}
		else
		{
            if (_tmProLabel)
            {
                _tmProLabel.font = _tmProInitialFont;

                if (!changed)
                {
                    _tmProLabel.fontSize = (_tmProLabel.fontSize * 100f) / 80f;
                }
            }
            else if (_uiLabel)
            {
                _uiLabel.bitmapFont = _uiLabelInitialFont;

                if (!changed)
                {
                    _uiLabel.fontSize = (_uiLabel.fontSize * 100) / 80;
                }
            }

		}

		// Resets so the next call scales only if it crosses groups again.
		changed = true;
		
		// Tutorial panel labels and labels beside a Container shrink another 10% in Japanese on
		// every call, and grow 1.5 times on iPhone.
		if (transform.name == "Label") {
			Transform parent = transform.parent;
			
			if (parent != null)
			{
				Transform backTransform = transform.parent;
				if( backTransform!= null && backTransform.name == "Tutorial Panel")
				{
					if ( UserPrefs.GetString("Language", string.Empty) == "Japanese" ) {
						_tmProLabel.fontSize = (_tmProLabel.fontSize * 90f) / 100f;
					}

					TMPro.TextContainer container = GetComponent<TMPro.TextContainer>();
					if (container != null && PlatformHelper.Iphone)
					{
						container.size = new Vector2( container.size.x * 1.5f, container.size.y * 1.5f );
					}
				}
				else if (parent.FindChild("Container") != null)
				{
					if ( UserPrefs.GetString("Language", string.Empty) == "Japanese" )
					{
						_tmProLabel.fontSize = (_tmProLabel.fontSize * 90f) / 100f;
					}

					TMPro.TextContainer container = GetComponent<TMPro.TextContainer>();
					if (container != null && PlatformHelper.Iphone)
					{
						container.size = new Vector2( container.size.x * 1.5f, container.size.y * 1.5f );
					}
				}
			}

		}

        // Fonts still switch when translation is off; only the text stays.
        if (!_translate) return;

        if (_tmProLabel)
        {
            _tmProLabel.text = LanguageManager.Instance.GetTextForId(id);
        }
        else if (_uiLabel)
        {
            _uiLabel.text = LanguageManager.Instance.GetTextForId(id);
        }

    }

    /// <summary>
    /// Sets the identifier and refreshes the text.
    /// </summary>
    /// <param name="id">Identifier.</param>
    public void SetId(string id)
    {
        this.id = id;
        LanguageChanged();
    }

    public string GetId()
    {
        return this.id;
    }

}
