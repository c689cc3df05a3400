/*
 * New-profile screen. Buttons store the chosen sex and class, and Update disables the chosen
 * button of each pair every frame. CreateNewGame starts a fresh save from those choices and loads
 * its first chapter.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ProfileSelectController : MonoBehaviour
{
    public Button sexMaleButton, sexFemaleButton, characterWarriorButton, characterThiefButton;
    public string sex, character;

    void Start()
    {
        
    }

    void Update()
    {
        if(sex == "M")
        {
            sexMaleButton.interactable = false;
            sexFemaleButton.interactable = true;
        }
        else if(sex =="F")
        {
            sexMaleButton.interactable = true;
            sexFemaleButton.interactable = false;
        }

        if(character == "Warrior")
        {
            characterWarriorButton.interactable = false;
            characterThiefButton.interactable = true;
        }
        else if (character == "Thief")
        {
            characterWarriorButton.interactable = true;
            characterThiefButton.interactable = false;
        }
    }

    public void SetCharacterSex(string charactersex)
    {
        sex = charactersex;
    }

    public void SetCharacter(string characterclass)
    {
        character = characterclass;

    }

    public void CreateNewGame()
    {
        // Only the class is checked before the data is created; sex is stored as given.
        if (character != "Warrior" && character != "Thief") return;
        DataController.instance.CreateData();
        DataController.instance.gameData.sex = sex;
        DataController.instance.gameData.character = character;
        // Warrior starts at chapter 1 and Thief at 6, so a Thief loads Thief_Chapter6.
        if(character == "Warrior")
        {
            DataController.instance.gameData.currentChapter = 1;
        }
        else if(character == "Thief")
        {
            DataController.instance.gameData.currentChapter = 6;
        }
        // Saved before the scene change, so the stored data already holds the new profile.
        DataController.instance.SaveData();
         SceneManager.LoadScene(character +"_"+"Chapter"+DataController.instance.gameData.currentChapter);
    }
}
