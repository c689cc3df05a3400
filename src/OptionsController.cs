/*
 * Options screen: every frame, Update mirrors the shared GameData onto the UI. It disables
 * whichever button of each pair is already chosen and sets the sliders. Each setter writes one
 * value into GameData and saves at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsController : MonoBehaviour
{
    public Button buttonSizeDefault, buttonSizeSmall, buttonLayoutDefault, buttonLayoutInverse;
    public Slider musicVolumeSlider, soundFXVolumeSlider;
    public Text musicVolumeText, soundFXVolumeText;

    private GameData gameData;

    // Start is called before the first frame update
    void Start()
    {
        gameData = DataController.instance.gameData;    
    }

    // Update is called once per frame
    void Update()
    {
        // This runs every frame, so the buttons follow a setting right after a setter changes it.
        if(gameData.buttonSizeIsDefault == true)
        {
            buttonSizeDefault.interactable = false;
            buttonSizeSmall.interactable = true;
        }
        else
        {
            buttonSizeDefault.interactable = true;
            buttonSizeSmall.interactable = false;
        }

        if(gameData.buttonLayoutIsDefault == true)
        {
            buttonLayoutDefault.interactable = false;
            buttonLayoutInverse.interactable = true;
        }
        else
        {
            buttonLayoutDefault.interactable = true;
            buttonLayoutInverse.interactable = false;
        }

        // Volumes are kept from 0 to 1, but the sliders run from 0 to 10: a stored 0.7 shows as 7.
        musicVolumeSlider.value = gameData.musicVolume*10;
        soundFXVolumeSlider.value = gameData.soundVolume*10;
    }

    /// <summary>
    /// true selects the default size and false the small one; the choice is saved immediately.
    /// </summary>
    public void SetButtonSize(bool isDefault)
    {
        gameData.buttonSizeIsDefault = isDefault;
        DataController.instance.SaveData();
    }

    public void SetButtonLayout(bool isDefault)
    {
        gameData.buttonLayoutIsDefault = isDefault;
        DataController.instance.SaveData();
    }

    /// <summary>
    /// Reads the slider rather than taking an argument: slider 7 shows the text 7 and stores 0.7,
    /// then saves.
    /// </summary>
    public void SetMusicVolume()
    {
        float volume = musicVolumeSlider.value;
        musicVolumeText.text = "" + volume;
        gameData.musicVolume = (volume)/10;
        DataController.instance.SaveData();

    }

    public void SetSoundVolume()
    {
        float volume = soundFXVolumeSlider.value;
        soundFXVolumeText.text = "" + volume;
        gameData.soundVolume = (volume) / 10;
        DataController.instance.SaveData();
    }


}
