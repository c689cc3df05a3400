using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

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
    public int currentChapter;
    public ChapterData[] chapterData;
    public bool playChapter;
    public string sex;//"M";//"F"
    public string character;
    public int hp;
    public int hpMax;
    public int sp;
    public int spMax;
    public float lastCheckpointPositionX;
    public float lastCheckpointPositionY;
    public RecordsData recordsData;
    public bool buttonSizeIsDefault; // false = small
    public bool buttonLayoutIsDefault; // false = inverted
    public float musicVolume; //0-1
    public float soundVolume; //0-1

}
