/*
 * Serializable records for one save. GameData holds the running stats, per-chapter progress,
 * chosen sex and class, HP and SP, last checkpoint and settings. ChapterData holds one chapter's
 * stats and start point, and RecordsData keeps the best results for each class. Scripts share a
 * single GameData through DataController, change its fields, then call SaveData.
 */
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable lets the binary formatter and Unity's inspector handle these types.
/// </summary>
[System.Serializable]
public class GameData
{
    public int score;
    public int coinsCollected;
    public int healthRemaining;
    public int numberOfKills;
    public float timeTaken;
    public int damageTaken;
    public int numberOfTimesKilled;
    /// <summary>
    /// The main menu reads zero as no game in progress; a new game sets 1 for Warrior or 6 for
    /// Thief.
    /// </summary>
    public int currentChapter;
    public ChapterData[] chapterData;
    public bool playChapter;
    public string sex;//"M";//"F"
    public string character;
    public int hp;
    public int hpMax;
    public int sp;
    public int spMax;
    /// <summary>
    /// PlayerController moves the player to this point in its Awake.
    /// </summary>
    public float lastCheckpointPositionX;
    public float lastCheckpointPositionY;
    public RecordsData recordsData;
    public bool buttonSizeIsDefault; // false = small
    public bool buttonLayoutIsDefault; // false = inverted
    public float musicVolume; //0-1
    public float soundVolume; //0-1

}

[System.Serializable]
public class ChapterData
{
    public int chapterNumber;
    public bool isUnlocked;
    public int score;
    public int coinsCollected;
    public int healthRemaining;
    public int numberOfKills;
    public float timeTaken;
    public int damageTaken;
    public int numberOfTimesKilled;
    public float startCheckpointX;
    public float startCheckpointY;
}

[System.Serializable]
public class RecordsData
{
    public int warriorHighestScore;
    public int warriorHighestCoinsCollected;
    public int warriorHighestHealthRemaining;
    public int warriorHighestNumberOfKills;
    public float warriorLeastTimeTaken;
    public int warriorLeastDamageTaken;
    public int warriorLeastNumberOfTimesKilled;
    public int thiefHighestScore;
    public int thiefHighestCoinsCollected;
    public int thiefHighestHealthRemaining;
    public int thiefHighestNumberOfKills;
    public float thiefLeastTimeTaken;
    public int thiefLeastDamageTaken;
    public int thiefLeastNumberOfTimesKilled;
}
