/*
 * Keeps a UI Text showing the localized value of its key. At Start it subscribes to the manager's
 * OnLanguageChange and sets the text once, and each later language load rewrites it. The stored
 * handler lets OnDestroy remove the same delegate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Firebase.RemoteConfig;

public class LocalizedText : MonoBehaviour
{
	public string key;
	Text text;
	LocalizationManager.LanguageChangeHandler handler;

	private void Start()
	{
        this.text = this.GetComponent<Text>();

        // Overflow stops longer translations from being clipped vertically.
        this.text.verticalOverflow = VerticalWrapMode.Overflow;

        if(LocalizationManager.instance != null)
		{
            this.Subscribe(LocalizationManager.instance);
            this.LanguageHasChanged();
        }
    }

	private void LanguageHasChanged()
	{
		this.text.text = LocalizationManager.instance.GetLocalizedValue(this.key);
	}

	public void Subscribe(LocalizationManager localizationManager)
	{
		this.handler = new LocalizationManager.LanguageChangeHandler(LanguageHasChanged);
		localizationManager.OnLanguageChange += handler;
	}

	void OnDestroy()
	{
		if (LocalizationManager.instance != null)
			LocalizationManager.instance.OnLanguageChange -= handler;
	}
}
