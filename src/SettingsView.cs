/*
 * Settings screen that loads the current values from SettingsManager into its controls once at
 * Start, passes each control change straight to SettingsManager, and on close stores the
 * auto-balance choice, saves and returns to the menu. The change handlers act only while the view
 * is on, so they ignore changes while it is hidden or fading out.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsView : MonoBehaviour
{
    [SerializeField]
    private Slider soundSlider, envSlider, musicSlider;
    [SerializeField]
    private Toggle autoBalanceToggle, fullscreenToggle;

    [SerializeField]
    private Dropdown resolutionDropdown, languageDropdown;
    [SerializeField]
    private FadeInOut fader;
    public bool isOn
    {
        get { return isActiveAndEnabled && !fader.isFadingOut; }
    }
    public void Show()
	{
		fader.FadeIn();
    }
    public void Hide()
    {
        fader.FadeOut();
    }
    void Start()
    {
        Setup();
    }
    private void Setup()
    {
        // Setup runs only from Start, and its option lists are appended to, not cleared.
        soundSlider.value = SettingsManager.instance.soundVolume;
        envSlider.value = SettingsManager.instance.envVolume;
        musicSlider.value = SettingsManager.instance.musicVolume;
        fullscreenToggle.isOn = Screen.fullScreen;
        autoBalanceToggle.isOn = SettingsManager.instance.autoBalance;

        foreach (var language in Localization.languages)
        {
            languageDropdown.options.Add(new Dropdown.OptionData(language));
        }
        languageDropdown.captionText.text = SettingsManager.instance.currentLanguage;
        // The dropdown value is the language's position in Localization.languages, which is also
        // the order the options were added in.
        languageDropdown.value = Localization.languages.IndexOf(SettingsManager.instance.currentLanguage);

        var currentResolution = Screen.currentResolution;
        // ... по какой-то причине, текущие значения ширины и высоты Screen.currentResolution могут не
        // ... отражать истинное разрешение экрана - поэтому эти значения заменяются значениями из Screen.width & Screen.height
        currentResolution.width = Screen.width;
        currentResolution.height = Screen.height;
        resolutionDropdown.captionText.text = Helpers.StringFromResolution(currentResolution);

        for (int i = 0; i < SettingsManager.allowedResolutions.Count; i++)
        {
            resolutionDropdown.options.Add(new Dropdown.OptionData(Helpers.StringFromResolution(SettingsManager.allowedResolutions[i])));
            // An option is selected when its text equals the caption built from the screen size,
            // e.g. a 1920 by 1080 window selects the allowed resolution whose string matches.
            if (resolutionDropdown.captionText.text == resolutionDropdown.options[i].text)
            {
                resolutionDropdown.value = i;
            }
        }
    }
    public void SoundVolumeChanged()
    {
        if (!isOn) return;
        SettingsManager.instance.SetSoundVolume(soundSlider.value);
    }

    public void EnvironmentVolumeChanged()
    {
        if (!isOn) return;
        SettingsManager.instance.SetEnvironmentVolume(envSlider.value);
    }
    public void MusicVolumeChanged()
    {
        if (!isOn) return;
        SettingsManager.instance.SetMusicVolume(musicSlider.value);
    }
    public void FullscreenChanged()
    {
        if (!isOn) return;
        SettingsManager.instance.SetFullscreen(fullscreenToggle.isOn);
    }

    public void ResolutionChanged()
    {
        if (!isOn) return;
        // The dropdown index maps straight to allowedResolutions because the options were added in
        // that list's order.
        SettingsManager.instance.SetResolution(SettingsManager.allowedResolutions[resolutionDropdown.value]);
    }
    public void LanguageChanged()
    {
        if (!isOn) return;
        SettingsManager.instance.SetLanguage(Localization.languages[languageDropdown.value]);
    }
    public void SaveAndClose()
    {
        // Auto-balance is applied only here on closing, unlike the sliders and dropdowns, which
        // take effect as they change.
        SettingsManager.instance.autoBalance = autoBalanceToggle.isOn;
        SettingsManager.instance.SaveSettings();

        if (UIManager.instance.bookKeeper.isOn)
        {
            // An open bookkeeper view is redrawn so it shows the new auto-balance setting.
            UIManager.instance.bookKeeper.UpdateUI();
        }

        Hide();
        UIManager.instance.ShowMenu();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape closes the screen the same way as the close button, so it also saves.
            SaveAndClose();
        }
    }
}
