/*
 * Runs the settings panel. It switches sound and music on and off through Configuration and shows
 * each state on a button image. It also shows the current language name and the app version, and
 * opens the language, credit and remove-ads popups. Start lays out the rows and subscribes
 * LanguageHasChanged to LocalizationManager.OnLanguageChange, and OnDestroy removes that same
 * handler. Awake publishes the component through the static instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingList : MonoBehaviour
{
    public Image sound;
    public Image music;
    public Text langText;
    public Text versionText;

    /// <summary>
    /// Kept so that OnDestroy removes the exact delegate that Subscribe added.
    /// </summary>
    private LocalizationManager.LanguageChangeHandler handler;

    /// <summary>
    /// Holds whichever SettingList ran Awake last, since each new one overwrites it.
    /// </summary>
    public static SettingList instance;

    void Awake()
    {
        SettingList.instance = this;
    }

    // Use this for initialization
    void Start()
    {
        Util.UpdateBannerContent(transform);

        // Draws both buttons from the stored configuration before the panel is first seen.
        DisplayMusicButton();
        DisplaySoundButton();

        // Subscribes only when a localization manager exists. Without one, the language label is
        // set once below and never updated again.
        if(LocalizationManager.instance != null)
		   Subscribe(LocalizationManager.instance);

        // Called directly so the label is right from the start, not only after the next language
        // change.
        LanguageHasChanged();

        versionText.text = "V" + Application.version;

		// Re-stacks the rows below child 1 at steps of SongList.itemHeight, and child 4 keeps its
		// own position. For example, with child 1 at y 0 and itemHeight 100, child 2 goes to -100,
		// child 3 to -200 and child 5 to -300.
		GameObject content = transform.Find ("ScrollView/Viewport/Content").gameObject;
		Vector3 pos = content.transform.GetChild (1).transform.localPosition;
		for (int i = 2; i < content.transform.childCount; i++) {
			if (i != 4) {
				pos -= SongList.itemHeight * Vector3.up;
				content.transform.GetChild (i).transform.localPosition = pos;
			}
		}

        // These lookups start from a root object named Settings, and they run after the layout
        // above.
        GameObject.Find("Settings/ScrollView/Viewport/Content/Review").SetActive(false);
        GameObject.Find("Settings/ScrollView/Viewport/Content/Credit").SetActive(false);

    }

    public void SoundToggle()
    {
        SoundManager.instance.PlayGameButton();
        if (Configuration.instance.SoundIsOn())
        {
			Configuration.instance.SetSoundOff();
        }
        else
        {
			Configuration.instance.SetSoundOn();
        }
        DisplaySoundButton();
    }
    /// <summary>
    /// Along with the stored flag, this starts or stops the home background music right away, then
    /// redraws the button.
    /// </summary>
    public void MusicToggle()
    {
        SoundManager.instance.PlayGameButton();
        if (Configuration.instance.MusicIsOn())
        {
			Configuration.instance.SetMusicOff();
            HomeManager.instance.groundMusic.StopMusic(false);

        }
        else
        {
            Configuration.instance.SetMusicOn();
            HomeManager.instance.groundMusic.PlayMusic();

        }
        DisplayMusicButton();
    }

    /// <summary>
    /// When music is on, the image is enabled and its Off overlay hidden, and it is the reverse
    /// when off. The LocalizedText key is updated with the text so both hold the same ON or OFF
    /// key.
    /// </summary>
    public void DisplayMusicButton()
    {
        if (Configuration.instance.MusicIsOn())
        {
            music.enabled = true;
            music.transform.Find("Off").gameObject.SetActive(false);
            music.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("ON");
            music.transform.Find("Text").GetComponent<LocalizedText>().key = "ON";
        }
        else
        {
            music.enabled = false;
            music.transform.Find("Off").gameObject.SetActive(true);
            music.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("OFF");
            music.transform.Find("Text").GetComponent<LocalizedText>().key = "OFF";
        }
    }
    public void DisplaySoundButton()
    {
        if (Configuration.instance.SoundIsOn())
        {
            sound.enabled = true;
            sound.transform.Find("Off").gameObject.SetActive(false);
            sound.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("ON");
            sound.transform.Find("Text").GetComponent<LocalizedText>().key = "ON";

        }
        else
        {
            sound.enabled = false;
            sound.transform.Find("Off").gameObject.SetActive(true);
            sound.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("OFF");
            sound.transform.Find("Text").GetComponent<LocalizedText>().key = "OFF";
        }
    }
    public void RateUs()
    {

        Util.RateUs();

    }
    public void Close()
    {
        gameObject.SetActive(false);
        SoundManager.instance.PlayGameButton();
        HomeManager.instance.ShowHome();
    }

    
    /// <summary>
    /// Acts only while no AdsPurchase instance exists. The analytics event fires even for users who
    /// already have isNoAds, but the popup opens only for those who don't.
    /// </summary>
    public void ShowAdsPurchase()
    {
        if(AdsPurchase.instance == null)
        {
            AnalyticHelper.ButtonClick(FIRE_EVENT.Button_Remove_Ads, null);
            if (!Configuration.instance.isNoAds)
            {
                SoundManager.instance.PlayGameButton();
                Util.ShowPopUp("AdsPurchase");
            }
        }
    }

    public void ShowLanguageSelection()
    {
        SoundManager.instance.PlayGameButton();
        Util.ShowPopUp("LanguageSelection");
    }
    public void ShowCredit()
    {
        SoundManager.instance.PlayGameButton();
        Util.ShowPopUp("Credit");
    }

    /// <summary>
    /// Uses the stored language id, or the device language name when none is stored, upper-cased as
    /// a localization key. For example, English becomes the key ENGLISH.
    /// </summary>
    void LanguageHasChanged()
    {
        string langKey = Configuration.GetLanguageID();
        if( string.IsNullOrEmpty(langKey) )
        {
            langKey = Application.systemLanguage.ToString();
        }

        langText.text = LocalizationManager.instance.GetLocalizedValue(langKey.ToUpper());
    }

	public void Subscribe(LocalizationManager localizationManager){
        handler = new LocalizationManager.LanguageChangeHandler (LanguageHasChanged);
		localizationManager.OnLanguageChange += handler;
	}

    void OnDestroy()
    {
        if (LocalizationManager.instance != null)
        {
            LocalizationManager.instance.OnLanguageChange -= handler;
        }

    }
}
