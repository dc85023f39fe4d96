/*
 * Keeps a UI Text showing the translation of its Term. Start registers the component with the
 * manager so it receives the post-load Localize broadcast. Localize rewrites the text only when
 * the manager's language differs from the one last applied.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("Dranolio/UI/PanUILocalize")]
[RequireComponent(typeof(Text))]
public class PanUILocalize : MonoBehaviour
{
	Text _text;
	
	public string Term;

    [HideInInspector]
	public string Translation;

	string _language;
	bool _started;

    /// <summary>
    /// Skipped before Start so the text is not localized ahead of registration.
    /// </summary>
    void OnEnable()
    {
        if (_started && PanLocManager.Instance != null)
        {
            Localize();
        }
    }

    void Start()
    {
        _started = true;
        PanLocManager.Instance.LocalizedObjects.Add(this);
        Localize();
    }
	
	public void Localize()
    {
		if (_language == PanLocManager.Instance.CurrentLanguage)
			return;
        _language = PanLocManager.Instance.CurrentLanguage;
        Translation = Loc.Get(Term);
		UnityUILocalize();
    }

    void UnityUILocalize()
    {
        var _text = GetComponent<Text>();
        // With no Term set, the Text's current content becomes the term.
        if (string.IsNullOrEmpty(Term))
            Term = _text.text;
        Translation = Loc.Get(Term);;
        if (!string.IsNullOrEmpty(Translation))
            _text.text = Translation;
    }

    public void SetTranslation(string value)
    {
        if (value == Translation)
            return;

        // Loc.Get returns the term when it is untranslated, so value is used only outside play
        // mode or when Term is empty: Get("") finds no entry and returns "".
        Translation = Application.isPlaying && !string.IsNullOrEmpty(Loc.Get(Term)) ? Loc.Get(Term) : value;
        var _text = GetComponent<Text>();
        if (_text != null)
            _text.text = Translation;
    }
}
