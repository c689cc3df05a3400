/*
 * Keeps one persistent GameData object and mirrors it to a binary file under the persistent data
 * path. Awake sets the file path and formatter. OnEnable then runs CheckDB, which seeds the file
 * from the bundled streaming-assets copy when it is absent and loads it into gameData through
 * RefreshData. Other scripts reach the shared object through the static instance, change gameData
 * in memory, and call SaveData to write it back. The Create and Reset methods zero chosen parts of
 * gameData and overwrite the file in the same call, and every write opens the file with
 * FileMode.Create, replacing its whole content.
 */
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class DataController : MonoBehaviour
{
    /// <summary>
    /// Set by the first DataController to wake; later copies destroy their own GameObject, so other
    /// scripts reach the loaded data through this one.
    /// </summary>
    public static DataController instance;
    public GameData gameData;
    public bool devMode;
    public bool keyboardMode;

    private string dataFilePath;
    private BinaryFormatter binaryFormatter;

    void Awake()
    {
        // Only the first instance is kept across scene loads; a second one schedules its
        // GameObject for destruction, though the rest of Awake still runs for it.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // These are set here because Unity runs Awake before OnEnable on the same object, and
        // OnEnable's CheckDB reads dataFilePath straight away.
        binaryFormatter = new BinaryFormatter();
        dataFilePath = Application.persistentDataPath + "/game.dat";

        Debug.Log(dataFilePath);
    }

    private void OnEnable()
    {
        CheckDB();
    }

    public void CreateData()
    {
        // FileMode.Create truncates any existing save, so the file holds only what is serialized
        // below.
        FileStream file = new FileStream(dataFilePath, FileMode.Create);

        gameData.score = 0;
        gameData.coinsCollected = 0;
        gameData.healthRemaining = 0;
        gameData.numberOfKills = 0;
        gameData.timeTaken = 0;
        gameData.damageTaken = 0;
        gameData.numberOfTimesKilled = 0;
        // A new game begins at chapter 1, and the starting checkpoint below is read from entry 1
        // of chapterData, so the collection needs at least two entries.
        gameData.currentChapter = 1;
        gameData.playChapter = false;

        foreach (ChapterData chapter in gameData.chapterData)
        {
            chapter.score = 0;
            chapter.coinsCollected = 0;
            chapter.healthRemaining = 0;
            chapter.numberOfKills = 0;
            chapter.timeTaken = 0;
            chapter.damageTaken = 0;
            chapter.numberOfTimesKilled = 0;
        }

        // Both maxima restart at 30, and hp and sp are both given the value of hpMax.
        gameData.hpMax = 30;
        gameData.spMax = 30;
        gameData.hp = gameData.hpMax;
        gameData.sp = gameData.hpMax;

        gameData.lastCheckpointPositionX = gameData.chapterData[gameData.currentChapter].startCheckpointX;
        gameData.lastCheckpointPositionY = gameData.chapterData[gameData.currentChapter].startCheckpointY;

        binaryFormatter.Serialize(file, gameData);
        file.Close();

        Debug.Log("New Game Data Created");
    }

    public void CreateChapterData(int chapterNumber)
    {
        FileStream file = new FileStream(dataFilePath, FileMode.Create);

        gameData.score = 0;
        gameData.coinsCollected = 0;
        gameData.healthRemaining = 0;
        gameData.numberOfKills = 0;
        gameData.timeTaken = 0;
        gameData.damageTaken = 0;
        gameData.numberOfTimesKilled = 0;
        // Unlike CreateData, only the chosen chapter's entry is cleared and playChapter is set
        // true; chapterNumber indexes chapterData directly, so it must be a valid index.
        gameData.currentChapter = chapterNumber;
        gameData.playChapter = true;

        gameData.chapterData[chapterNumber].score = 0;
        gameData.chapterData[chapterNumber].coinsCollected = 0;
        gameData.chapterData[chapterNumber].healthRemaining = 0;
        gameData.chapterData[chapterNumber].numberOfKills = 0;
        gameData.chapterData[chapterNumber].timeTaken = 0;
        gameData.chapterData[chapterNumber].damageTaken = 0;
        gameData.chapterData[chapterNumber].numberOfTimesKilled = 0;

        gameData.hpMax = 30;
        gameData.spMax = 30;
        gameData.hp = gameData.hpMax;
        gameData.sp = gameData.hpMax;

        // The checkpoint is taken from the chosen chapter, since currentChapter was just set to
        // chapterNumber.
        gameData.lastCheckpointPositionX = gameData.chapterData[gameData.currentChapter].startCheckpointX;
        gameData.lastCheckpointPositionY = gameData.chapterData[gameData.currentChapter].startCheckpointY;

        binaryFormatter.Serialize(file, gameData);
        file.Close();

        Debug.Log("Chapter Data Created");
    }

    public void ResetData()
    {
        FileStream file = new FileStream(dataFilePath, FileMode.Create);

        gameData.score = 0;
        gameData.coinsCollected = 0;
        gameData.healthRemaining = 0;
        gameData.numberOfKills = 0;
        gameData.timeTaken = 0;
        gameData.damageTaken = 0;
        gameData.numberOfTimesKilled = 0;
        gameData.currentChapter = 0;
        gameData.playChapter = false;

        foreach (ChapterData chapter in gameData.chapterData)
        {
            // Every chapter whose chapterNumber is not 0 is locked again; the one numbered 0 keeps
            // whatever unlock state it had.
            if(chapter.chapterNumber != 0)
            {
                chapter.isUnlocked = false;
            }
            chapter.score = 0;
            chapter.coinsCollected = 0;
            chapter.healthRemaining = 0;
            chapter.numberOfKills = 0;
            chapter.timeTaken = 0;
            chapter.damageTaken = 0;
            chapter.numberOfTimesKilled = 0;
        }

        gameData.hpMax = 30;
        gameData.spMax = 30;

        gameData.lastCheckpointPositionX = 0;
        gameData.lastCheckpointPositionY = 0;

        gameData.recordsData.warriorHighestScore = 0;
        gameData.recordsData.warriorHighestCoinsCollected = 0;
        gameData.recordsData.warriorHighestHealthRemaining = 0;
        gameData.recordsData.warriorHighestNumberOfKills = 0;
        // Least-value records restart at 9999999 rather than 0, so a lower real result can take
        // their place, while highest-value records restart at 0.
        gameData.recordsData.warriorLeastTimeTaken = 9999999;
        gameData.recordsData.warriorLeastDamageTaken = 9999999;
        gameData.recordsData.warriorLeastNumberOfTimesKilled = 9999999;
        gameData.recordsData.thiefHighestScore = 0;
        gameData.recordsData.thiefHighestCoinsCollected = 0;
        gameData.recordsData.thiefHighestHealthRemaining = 0;
        gameData.recordsData.thiefHighestNumberOfKills = 0;
        gameData.recordsData.thiefLeastTimeTaken = 9999999;
        gameData.recordsData.thiefLeastDamageTaken = 9999999;
        gameData.recordsData.thiefLeastNumberOfTimesKilled = 9999999;

        // A full reset also restores control layout, button size and both volumes to their
        // defaults.
        gameData.buttonSizeIsDefault = true;
        gameData.buttonLayoutIsDefault = true;

        gameData.musicVolume = 1;
        gameData.soundVolume = 1;

        binaryFormatter.Serialize(file, gameData);
        file.Close();

        Debug.Log("Data Reset");
    }

    /// <summary>
    /// Clears progress like ResetData but leaves unlock flags, records, control settings and
    /// volumes untouched, and does not refill hp or sp.
    /// </summary>
    public void ResetDataTheEnd()
    {
        FileStream file = new FileStream(dataFilePath, FileMode.Create);

        gameData.score = 0;
        gameData.coinsCollected = 0;
        gameData.healthRemaining = 0;
        gameData.numberOfKills = 0;
        gameData.timeTaken = 0;
        gameData.damageTaken = 0;
        gameData.numberOfTimesKilled = 0;
        gameData.currentChapter = 0;
        gameData.playChapter = false;

        foreach (ChapterData chapter in gameData.chapterData)
        {
            chapter.score = 0;
            chapter.coinsCollected = 0;
            chapter.healthRemaining = 0;
            chapter.numberOfKills = 0;
            chapter.timeTaken = 0;
            chapter.damageTaken = 0;
            chapter.numberOfTimesKilled = 0;
        }

        gameData.hpMax = 30;
        gameData.spMax = 30;

        gameData.lastCheckpointPositionX = 0;
        gameData.lastCheckpointPositionY = 0;

        binaryFormatter.Serialize(file, gameData);
        file.Close();

        Debug.Log("End Game Data Reset");
    }

    public void ResetDataChapter(int chapterNumber)
    {
        FileStream file = new FileStream(dataFilePath, FileMode.Create);

        gameData.score = 0;
        gameData.coinsCollected = 0;
        gameData.healthRemaining = 0;
        gameData.numberOfKills = 0;
        gameData.timeTaken = 0;
        gameData.damageTaken = 0;
        gameData.numberOfTimesKilled = 0;
        // currentChapter goes back to 0 here, not to chapterNumber, and only that chapter's stats
        // are cleared; unlock flags and records stay.
        gameData.currentChapter = 0;
        gameData.playChapter = false;

        gameData.chapterData[chapterNumber].score = 0;
        gameData.chapterData[chapterNumber].coinsCollected = 0;
        gameData.chapterData[chapterNumber].healthRemaining = 0;
        gameData.chapterData[chapterNumber].numberOfKills = 0;
        gameData.chapterData[chapterNumber].timeTaken = 0;
        gameData.chapterData[chapterNumber].damageTaken = 0;
        gameData.chapterData[chapterNumber].numberOfTimesKilled = 0;

        gameData.hpMax = 30;
        gameData.spMax = 30;

        gameData.lastCheckpointPositionX = 0;
        gameData.lastCheckpointPositionY = 0;

        binaryFormatter.Serialize(file, gameData);
        file.Close();

        Debug.Log("Chapter " + chapterNumber + " Data Reset");
    }

    public void RefreshData()
    {
        // A missing file leaves gameData as it was; the using block closes the stream even if
        // Deserialize throws.
        if (File.Exists(dataFilePath))
        {
            using (FileStream file = new FileStream(dataFilePath, FileMode.Open))
            {
                gameData = (GameData)binaryFormatter.Deserialize(file);
            }

            Debug.Log("Data Refreshed");
        }
    }

    public void SaveData()
    {
        FileStream file = new FileStream(dataFilePath, FileMode.Create);
        binaryFormatter.Serialize(file, gameData);
        file.Close();

        Debug.Log("Data Saved");
    }

    /// <summary>
    /// Writes the given object instead of gameData without replacing gameData, so a later
    /// SaveData() call writes the in-memory copy again.
    /// </summary>
    public void SaveData(GameData data)
    {
        FileStream file = new FileStream(dataFilePath, FileMode.Create);
        binaryFormatter.Serialize(file, data);
        file.Close();

        Debug.Log("Data Saved");
    }

    /// <summary>
    /// Reads only the in-memory copy, so it reflects unsaved changes, and indexes chapterData with
    /// no range check.
    /// </summary>
    public bool isUnlocked(int chapterNumber)
    {
        return gameData.chapterData[chapterNumber].isUnlocked;
    }

    void CheckDB()
    {
        // First run: seed the save from the copy shipped in streaming assets.
        if (!File.Exists(dataFilePath))
        {
            CopyDB();
        }
        else
        {
            if (SystemInfo.deviceType == DeviceType.Handheld)
            {
                string filepath = System.IO.Path.Combine(Application.streamingAssetsPath, "game.dat");
                try
                {
                    File.Delete(filepath);
                    File.Copy(dataFilePath, filepath);
                }
                catch (System.Exception) { } // streaming assets are read-only on some handhelds; the save still loads below
            }
            
            // In dev mode on desktop the existing save is discarded and re-seeded from streaming
            // assets on every enable; RefreshData then runs twice, once inside CopyDB and once
            // below.
            if (devMode && SystemInfo.deviceType == DeviceType.Desktop)
            {
                File.Delete(dataFilePath);
                CopyDB();
            }
            
            this.RefreshData();
        }
    }

    private void CopyDB()
    {
        // WWW is used to read the bundled file from the streaming-assets location; the empty while
        // loop blocks the main thread until the read finishes.
        WWW data = new WWW(System.IO.Path.Combine(Application.streamingAssetsPath, "game.dat"));

        while (!data.isDone) { } 

        // The downloaded bytes are written unchanged and then loaded into gameData.
        System.IO.File.WriteAllBytes(dataFilePath, data.bytes);
        this.RefreshData();
    }
}
