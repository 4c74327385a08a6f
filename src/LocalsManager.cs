/*
 * Keeps the active localization language in step with a cursor into the configured language list,
 * persisting each choice through the player values on GameEngine. Awake caches the language list,
 * and init, which needs GameEngine.instance.playerVals to exist, picks the starting language. The
 * previous and next setters then step through the list with wrap-around.
 */
using GameToolkit.Localization;
using System.Collections.Generic;
using UnityEngine;

public class LocalsManager : MonoBehaviour
{
    private LocalizationSettings localizationSettings;
    private List<SystemLanguage> availableLanguages;
    public static LocalsManager instance;
    /// <summary>
    /// Index into availableLanguages; starts at 0 and is kept in range by the wrap checks in the
    /// setters.
    /// </summary>
    private int currentInd;


    private void Awake()
    {
        instance = this;
        // The cached list is read by init and both setters, so Awake must run before any of them.
        localizationSettings = LocalizationSettings.Instance;
        availableLanguages = localizationSettings.AvailableLanguages;

        for (int i = 0; i < availableLanguages.Count; i++)
        {
            Debug.Log("Lan : " + availableLanguages[i]);
        }

    }

    public int getCurrentLanguageInd()
    {
        return currentInd;
    }

    public void init()
    {
        PlayerVals vals = GameEngine.instance.playerVals;
        // With zero recorded runs the device language is adopted and saved; later runs restore the
        // saved choice instead.
        if (vals.getRuns() == 0)
        {
            Localization.Instance.SetSystemLanguage();
            vals.storeCurrentLanguage(Localization.Instance.CurrentLanguage);
        }
        else
        {
            SystemLanguage langToSet = vals.getStoredLanguage();
            Localization.Instance.CurrentLanguage = langToSet;
        }
        // If the current language is absent from the list, currentInd keeps its prior value, 0 on
        // first use; with duplicates the last match wins.
        for (int i = 0; i < availableLanguages.Count; i++)
        {
            if (availableLanguages[i] == Localization.Instance.CurrentLanguage)
            {
                currentInd = i;
                Debug.Log("LOCS: currnetInd: " + currentInd);
            }
        }
    }

    public void setPrevLanguage()
    {
        currentInd--;
        if (currentInd < 0)
        {
            // Wraps backwards, e.g. with 3 languages index 0 becomes 2.
            currentInd = availableLanguages.Count - 1;
        }
        Localization.Instance.CurrentLanguage = availableLanguages[currentInd];
        PlayerVals vals = GameEngine.instance.playerVals;
        // Saved on every step so the next launch's init restores this language.
        vals.storeCurrentLanguage(Localization.Instance.CurrentLanguage);
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
    }

    public void setNextLanguage()
    {
        currentInd++;
        if (currentInd >= availableLanguages.Count)
        {
            // Wraps forwards, e.g. with 3 languages index 2 becomes 0.
            currentInd = 0;
        }
        Localization.Instance.CurrentLanguage = availableLanguages[currentInd];
        PlayerVals vals = GameEngine.instance.playerVals;
        vals.storeCurrentLanguage(Localization.Instance.CurrentLanguage);
        SoundEngine.getInstance().playUIClip(UIClipType.CLICK);
        Debug.Log("LOCS lang: " + Localization.Instance.CurrentLanguage);

    }
}
