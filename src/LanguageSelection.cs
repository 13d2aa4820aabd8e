/*
 * Shows the language choices as buttons named after the codes in LocalizationManager.supportedList
 * and highlights the current one. The current code comes from the saved language or, when none is
 * saved, the system language name. Clicking another button saves its code, reloads the
 * localization dictionary and moves the highlight, with selectedId tracking the highlighted entry
 * between clicks.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelection : PopupUI {
    public static LanguageSelection instance;
    public GameObject langContainer, langActive;
    int selectedId;

    void Start() {
        instance = this;
        string code = Configuration.GetLanguageID();
        if (string.IsNullOrEmpty(code)) {
            code = Application.systemLanguage.ToString();
        }

        AnalyticHelper.instance.SetCurrentLocation(LOCATION_NAME.LANGUAGE_SELECTION);
        // Starts at 1, so entry 0 of supportedList never gets a button here; codes without a
        // matching child are skipped.
        for (int i = 1; i < LocalizationManager.instance.supportedList.Count; i++) {
            Transform item = langContainer.transform.Find(LocalizationManager.instance.supportedList[i]);
            if (item != null) {
                if (LocalizationManager.instance.supportedList[i] == code) {
                    ActiveItem(item.gameObject);
                    selectedId = i;
                }
                // A fresh copy per iteration is needed because the lambda would otherwise capture
                // the shared loop variable, and every button would pass its final value.
                int id = i;
                item.GetComponent<Button>().onClick.AddListener(() => {
                    LanguageClick(id);
                });
            }
        }
    }

    void LanguageClick(int i) {
        SoundManager.instance.PlayGameButton();
        if (selectedId != i) {
            string code = LocalizationManager.instance.supportedList[i];
            Configuration.SetLanguageID(code);
            LocalizationManager.instance.GetDictionary(RemoteFilesData.GetLanguageData(), code);
            Transform item = langContainer.transform.Find(LocalizationManager.instance.supportedList[selectedId]);
            if (item != null) {
                DeactiveItem(item.gameObject);
            }
            item = langContainer.transform.Find(LocalizationManager.instance.supportedList[i]);
            if (item != null) {
                ActiveItem(item.gameObject);
            }

            selectedId = i;

            AnalyticHelper.ButtonClick(FIRE_EVENT.Change_Language);
        }
    }

    void ActiveItem(GameObject item) {
        item.transform.Find("LangText").GetComponent<Text>().color = Color.white;
        // Reparenting the single shared marker moves it to the chosen row; as first sibling it
        // draws behind the row's other children.
        langActive.transform.SetParent(item.transform, false);
        langActive.transform.SetAsFirstSibling();
    }

    void DeactiveItem(GameObject item) {
        item.transform.Find("LangText").GetComponent<Text>().color = new Color(0.2f, 0.2f, 0.2f);
    }
}
