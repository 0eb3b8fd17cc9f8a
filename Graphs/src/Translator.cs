/*
 * Localizes the label on its own object by looking its id up in LanguageManager on enable, on
 * SetId and on each language-changed event. The label is a TextMeshPro if present, otherwise an
 * NGUI label. It also swaps between the font captured in Awake and the Japanese font. Font size is
 * scaled only when the chosen language crosses between the initial-font group and the Japanese
 * group. Labels named "Label" under a "Tutorial Panel" parent, or beside a "Container" sibling,
 * get an extra size step and, on iPhone, a one-time container enlargement.
 */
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
    private int _uiLabelInitialFontSize;

    private UILabel _uiLabel;
    private TMPro.TextMeshPro _tmProLabel;

    [SerializeField, Inspect] private bool _translate = true;

	private bool sameGroup = true;
	private bool _containerGrown;
	private string lastLanguage = "English";
	/// <summary>
	/// Languages are split into these two font groups, and only a switch between groups scales the
	/// font size. A stored language in neither group never changes size.
	/// </summary>
	private string[] initialFontLanguages = new string[] { "English", "Spanish" };
	private string[] japaneseFontLanguages = new string[] { "Japanese" };
	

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
			_uiLabelInitialFontSize = _uiLabel.fontSize;
		}
    }

    // Initial load - register for notification and localize UI
    void OnEnable()
    {
        // Runs before subscribing. Since lastLanguage starts as "English", the first enable under
        // Japanese counts as a group switch and shrinks the size.
        LanguageChanged();
        EventManager.LanguageChangedEvent += LanguageChanged;
    }

    void OnDisable()
    {
        EventManager.LanguageChangedEvent -= LanguageChanged;
    }

    public void LanguageChanged()
    {
        if ((initialFontLanguages.Contains(lastLanguage) && japaneseFontLanguages.Contains(UserPrefs.GetString("Language", string.Empty)))
			|| (japaneseFontLanguages.Contains(lastLanguage) && initialFontLanguages.Contains(UserPrefs.GetString("Language", string.Empty))))
		{
			sameGroup = false;
		}
		
		lastLanguage = UserPrefs.GetString("Language", string.Empty);

        if (UserPrefs.GetString("Language", string.Empty) == "Japanese")
		{
			if( _tmProLabel )
			{
				_tmProLabel.font = LanguageManager.Instance.TMProJapanese;

				if (!sameGroup) 
				{
					// Japanese text drops to 80%: for example, size 40 becomes 32, and the
					// non-Japanese branch divides by 0.8 to return to 40.
					_tmProLabel.fontSize = (_tmProLabel.fontSize * 80f) / 100f;
				}


			}
			else if( _uiLabel )
			{
				_uiLabel.bitmapFont = LanguageManager.Instance.UIFontJapanese;
			
				if( !sameGroup )
				{
					// Integer maths truncates, so leaving Japanese restores the size kept in Awake.
					_uiLabel.fontSize = ( _uiLabel.fontSize * 80 ) / 100;	
				}

				
			}
		}
		else
		{
            if (_tmProLabel)
            {
                _tmProLabel.font = _tmProInitialFont;

                if (!sameGroup)
                {
                    _tmProLabel.fontSize = (_tmProLabel.fontSize * 100f) / 80f;
                }
            }
            else if (_uiLabel)
            {
                _uiLabel.bitmapFont = _uiLabelInitialFont;

                if (!sameGroup)
                {
                    // NGUI sizes are restored from the value captured in Awake rather than divided
                    // back.
                    _uiLabel.fontSize = _uiLabelInitialFontSize;
                }
            }

		}

		// Tutorial panel labels and labels beside a Container shrink another 10% on entering
		// Japanese and grow back on leaving it, and grow 1.5 times once on iPhone.
		if (transform.name == "Label") {
			Transform parent = transform.parent;
			
			if (parent != null)
			{
				Transform backTransform = transform.parent;
				if( backTransform!= null && backTransform.name == "Tutorial Panel")
				{
					if ( _tmProLabel && !sameGroup ) {
						// Applied after the 80% step, so English 40 becomes 28.8 in Japanese;
						// going back, it becomes 36 and then 40.
						_tmProLabel.fontSize = UserPrefs.GetString("Language", string.Empty) == "Japanese" ? (_tmProLabel.fontSize * 90f) / 100f : (_tmProLabel.fontSize * 100f) / 90f;
					}

					TMPro.TextContainer container = GetComponent<TMPro.TextContainer>();
					// _containerGrown makes the 1.5 times enlargement happen once per component,
					// however often the language changes.
					if (container != null && PlatformHelper.Iphone && !_containerGrown)
					{
						container.size = new Vector2( container.size.x * 1.5f, container.size.y * 1.5f );
						_containerGrown = true;
					}
				}
				else if (parent.FindChild("Container") != null)
				{
					if ( _tmProLabel && !sameGroup )
					{
						_tmProLabel.fontSize = UserPrefs.GetString("Language", string.Empty) == "Japanese" ? (_tmProLabel.fontSize * 90f) / 100f : (_tmProLabel.fontSize * 100f) / 90f;
					}

					TMPro.TextContainer container = GetComponent<TMPro.TextContainer>();
					if (container != null && PlatformHelper.Iphone && !_containerGrown)
					{
						container.size = new Vector2( container.size.x * 1.5f, container.size.y * 1.5f );
						_containerGrown = true;
					}
				}
			}

		}

		// Reset so that each call judges the group switch afresh from lastLanguage.
		sameGroup = true;

        // The font and size updates above run even when translation is off; only the text lookup
        // is skipped.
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
