/*
 * Main menu: Start takes the shared GameData from DataController and enables Continue when
 * currentChapter is non-zero, otherwise Play Chapter. Update copies musicVolume onto the
 * background music AudioSource every frame, so a changed value takes effect without a restart.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    GameData gameData;
    string dataFilePath;
    BinaryFormatter binaryFormatter;
    public GameObject bgMusic;

    public Button continueButton, playChapterButton;

    private void Awake()
    {
        binaryFormatter = new BinaryFormatter();
        dataFilePath = Application.persistentDataPath + "/game.dat";
        
    }


    // Start is called before the first frame update
    void Start()
    {
        gameData = DataController.instance.gameData;

        if (gameData.currentChapter != 0)
        {
            continueButton.interactable = true;
            playChapterButton.interactable = false;
        }
        else
        {
            continueButton.interactable = false;
            playChapterButton.interactable = true;
        }

    }

    void Update()
    {
        bgMusic.GetComponent<AudioSource>().volume = gameData.musicVolume;
    }

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }

    public void LoadSaveGameScene()
    {
        
        // The scene name is class, underscore, Chapter, then the number: Warrior on chapter 3
        // loads Warrior_Chapter3, so scenes in the build must follow that pattern.
        SceneManager.LoadScene(gameData.character +"_"+"Chapter"+gameData.currentChapter);
    }

    public void CreateNewGame()
    {
        SceneManager.LoadScene("ProfileSelect");
    }

}
