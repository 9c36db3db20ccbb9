/*
 * Runs the first-launch language picker and the hand-off to the persistence scene. Start shows the
 * loading elements and waits for the localization system's selected-locale operation. If
 * PlayerPrefs already holds "selected-locale", the picker is skipped and loading starts at once.
 * Otherwise one toggle per available locale is built and the canvas is shown, and
 * OnConfirmSelectLanguage starts loading. A sceneLoaded handler disables this scene's EventSystem
 * when PersistenceScene arrives. When MAINMENU arrives, the handler hides the loading elements,
 * plays the transition out and unloads LanguageSelection.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class LanguageSelectionMenu : MonoBehaviour
{
    public Canvas canvas;
    public Transform container;
    public GameObject languageTogglePrefab;
    public UiTransitionComponent loadingUiTransition;
    public EventSystem es;
    public GameObject[] loadingElements;
    public Image loadingBar;
    /// <summary>
    /// Destroyed once the loading transition-in finishes, just before the persistence scene starts
    /// loading.
    /// </summary>
    public GameObject akBank;

    /// <summary>
    /// Start either continues right away if this handle is already done, or subscribes to its
    /// Completed event.
    /// </summary>
    AsyncOperationHandle m_InitializeOperation;
    /// <summary>
    /// Lets SelectedLocaleChanged find the toggle for a locale that was changed elsewhere.
    /// </summary>
    Dictionary<Locale, Toggle> m_Toggles = new();
    ToggleGroup m_ToggleGroup;

    void Start()
    {
        ShowLoadingElements(true);
        
        //load localized strings
        m_InitializeOperation = LocalizationSettings.SelectedLocaleAsync;
        // Whether this key exists decides if the picker is shown at all.
        if (PlayerPrefs.HasKey("selected-locale"))
        {
            if (m_InitializeOperation.IsDone)
            {
                LoadPersistanceScene();
            }
            else
            {
                m_InitializeOperation.Completed += (o) =>
                {
                    LoadPersistanceScene();
                };
            }
        }
        else
        {
            if (m_InitializeOperation.IsDone)
            {
                InitializeCompleted(m_InitializeOperation);
            }
            else
            {
                m_InitializeOperation.Completed += InitializeCompleted;
            }
        }

        // Runs on every start, whichever branch was taken.
        PlayerPrefs.Save();
    }

    private void InitializeCompleted(AsyncOperationHandle obj)
    {
        // Keeps the toggles in step with locale changes made outside this menu.
        LocalizationSettings.SelectedLocaleChanged += LocalizationSettings_SelectedLocaleChanged;

        // The group is added at runtime on the container; each toggle joins it only after its
        // listener is attached.
        m_ToggleGroup = container.gameObject.AddComponent<ToggleGroup>();
        var locales = LocalizationSettings.AvailableLocales.Locales;
        for (int i = 0; i < locales.Count; ++i)
        {
            UnityEngine.Localization.Locale locale = locales[i];
            var go = Instantiate(languageTogglePrefab, container);
            // The display name is looked up by index i, so it relies on GlobalData's order
            // matching AvailableLocales' order.
            go.name = GlobalData.GetLanguageNativeNameFromLocaleIndex(i);
            TextMeshProUGUI txt = go.GetComponentInChildren<TextMeshProUGUI>();
            txt.text = go.name;
            Toggle toggle = go.GetComponent<Toggle>();
            // No listener is attached yet, so the starting text style is set by hand just below.
            toggle.SetIsOnWithoutNotify(UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale == locale);
            if (toggle.isOn)
            {
                txt.textStyle = TMP_Settings.defaultStyleSheet.GetStyle("palegold2");
            }
            else
            {
                txt.textStyle = TMP_Settings.defaultStyleSheet.GetStyle("lightgray2");
            }

            m_Toggles[locale] = toggle;
            toggle.onValueChanged.AddListener((val) =>
            {
                TextMeshProUGUI _txt = toggle.GetComponentInChildren<TextMeshProUGUI>();
                if (val)
                {
                    // Unsubscribing around the assignment keeps the change handler from reacting
                    // to this menu's own change.
                    LocalizationSettings.SelectedLocaleChanged -= LocalizationSettings_SelectedLocaleChanged;
                    LocalizationSettings.SelectedLocale = locale;
                    LocalizationSettings.SelectedLocaleChanged += LocalizationSettings_SelectedLocaleChanged;
                    _txt.textStyle = TMP_Settings.defaultStyleSheet.GetStyle("palegold2"); ;
                }
                else
                {
                    _txt.textStyle = TMP_Settings.defaultStyleSheet.GetStyle("lightgray2"); ;
                }
            });
            // In the group, turning one toggle on turns the previous one off; that fires its
            // listener with false, which greys its text.
            toggle.group = m_ToggleGroup;
        }
        
        // The canvas appears only after every toggle exists, and only on the first-run branch.
        canvas.enabled = true;
    }

    void LocalizationSettings_SelectedLocaleChanged(Locale locale)
    {
        if (m_Toggles.TryGetValue(locale, out var toggle))
        {
            // The listener is not fired, so the locale is not reassigned and the text style stays
            // as it was.
            toggle.SetIsOnWithoutNotify(true);
        }
    }

    public void OnConfirmSelectLanguage()
    {
        // The picker is hidden before loading starts.
        canvas.enabled = false;
        LoadPersistanceScene();
    }

    private void LoadPersistanceScene()
    {
        loadingBar.fillAmount = 0.0f;
        loadingUiTransition.PlayTransitionIn(() =>
        {
            Destroy(akBank);
            StartCoroutine(LoadPersistenceSceneWithProgressBar());
        });
        // Subscribed straight away, before the transition ends, and kept until MAINMENU has
        // loaded.
        SceneManager.sceneLoaded += OnLoadSceneDone;
    }

    IEnumerator LoadPersistenceSceneWithProgressBar()
    {
        float progress = 0.0f;
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("PersistenceScene", LoadSceneMode.Additive);
        // AsyncOperation.progress reaches 1.0 when the load is done, which ends the loop; the bar
        // updates once per frame.
        while (progress < 1.0f)
        {
            progress = asyncLoad.progress;
            loadingBar.fillAmount = progress;
            yield return null;
        }
    }
    
    void OnLoadSceneDone(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "PersistenceScene")
        {
            es.enabled = false;
        }
        // MAINMENU is loaded by code outside this class; its arrival ends this menu's work and
        // removes the subscription.
        if (scene.name == "MAINMENU")
        {
            ShowLoadingElements(false);
            StartCoroutine(DelayTransitionOutCoroutine());
            SceneManager.sceneLoaded -= OnLoadSceneDone;
        }
    }

    IEnumerator DelayTransitionOutCoroutine()
    {
        // Real-time seconds, so a time scale of zero does not stall the wait.
        yield return new WaitForSecondsRealtime(0.5f);
        loadingUiTransition.PlayTransitionOut(() =>
        {
            // Unloads the scene that holds this object, after the fade completes.
            SceneManager.UnloadSceneAsync("LanguageSelection");
        });
    }

    private void ShowLoadingElements(bool toShow)
    {
        foreach (var element in loadingElements)
        {
            element.SetActive(toShow);
        }
    }
}
