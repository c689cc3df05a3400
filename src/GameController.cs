/*
 * Runs one chapter of play. At Start it takes the shared game data from DataController and shows
 * one of four mobile control panels chosen by two layout flags. Each frame it sets the time scale
 * from the pause flag, advances the chapter timer and redraws the HP and SP bars. Coins, damage,
 * healing and the treasure chest all write into gameData.chapterData at chapterNumber and update
 * the HUD text as they go. HP reaching zero plays a death animation, waits, then shows the
 * game-over panel, while the chest stops the timer and, three seconds later, adds the chapter's
 * figures to the game-wide totals and loads the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to wake; later instances leave it as it is, and other scripts
    /// reach the controller through it.
    /// </summary>
    public static GameController instance;
    /// <summary>
    /// Index used for every per-chapter read and write in gameData.chapterData; Start also copies
    /// it into gameData.currentChapter.
    /// </summary>
    public int chapterNumber = 0;
    public GameObject panelPause;
    public GameObject panelGameOver;
    /// <summary>
    /// Start activates exactly one of these four panels and deactivates the other three.
    /// </summary>
    public GameObject panelMobileUIDD;
    public GameObject panelMobileUISD;
    public GameObject panelMobileUIDI;
    public GameObject panelMobileUISI;
    public float restartDelay;
    public GameData gameData;
    public Text textCoinsCollected;
    public Text textScore;
    public Text textTimer;
    public Text textHP;
    public Text textSP;
    /// <summary>
    /// Score added per coin; the treasure chest awards a hundred times this value.
    /// </summary>
    public int coinValue;
    public Image hpBar, spBar;

    public GameObject player;
    public GameObject enemySpawner;

    private bool timerOn = false;
    private bool isPaused = false;
    /// <summary>
    /// Makes the death sequence run once, even if more damage arrives during the delay before game
    /// over.
    /// </summary>
    private bool isPlayerDead = false;
    private string dataFilePath;
    BinaryFormatter binaryFormatter;

    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }

        binaryFormatter = new BinaryFormatter();
        dataFilePath = Application.persistentDataPath + "/game.dat";
        Debug.Log(dataFilePath);
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so this draws from whatever gameData the field holds at that
        // moment; Start then swaps in DataController's data and redraws.
        RefreshUI();
    }

    private void OnDisable()
    {
        Debug.Log("Data Saved");
        // Scene loads disable this object too, so data is saved on every exit; resetting the time
        // scale stops a paused or game-over state from carrying into the next scene.
        DataController.instance.SaveData(gameData);
        Time.timeScale = 1;
    }

    void Start()
    {
        // RefreshData has to run before gameData is read, and RefreshUI has to follow the
        // assignment, so the HUD shows the loaded chapter values.
        DataController.instance.RefreshData();
        gameData = DataController.instance.gameData;
        RefreshUI();
        timerOn = true;
        isPaused = false;
        gameData.currentChapter = chapterNumber;

        // panelMobileUIDD is shown when both flags are true, panelMobileUISD when only the layout
        // flag is true, panelMobileUIDI when only the size flag is true, and panelMobileUISI when
        // neither is.
        if (gameData.buttonSizeIsDefault == true && gameData.buttonLayoutIsDefault == true)
        {
            panelMobileUIDD.SetActive(true);
            panelMobileUISD.SetActive(false);
            panelMobileUIDI.SetActive(false);
            panelMobileUISI.SetActive(false);
        }
        else if (gameData.buttonSizeIsDefault == false && gameData.buttonLayoutIsDefault == true)
        {
            panelMobileUIDD.SetActive(false);
            panelMobileUISD.SetActive(true);
            panelMobileUIDI.SetActive(false);
            panelMobileUISI.SetActive(false);
        }
        else if(gameData.buttonSizeIsDefault == true && gameData.buttonLayoutIsDefault == false)
        {
            panelMobileUIDD.SetActive(false);
            panelMobileUISD.SetActive(false);
            panelMobileUIDI.SetActive(true);
            panelMobileUISI.SetActive(false);
        }
        else if (gameData.buttonSizeIsDefault == false && gameData.buttonLayoutIsDefault == false)
        {
            panelMobileUIDD.SetActive(false);
            panelMobileUISD.SetActive(false);
            panelMobileUIDI.SetActive(false);
            panelMobileUISI.SetActive(true);
        }



    }

    void Update()
    {
        // The time scale is reapplied every frame from isPaused, so pausing means setting the
        // flag, not writing Time.timeScale directly.
        if (isPaused == true)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

        if (timerOn == true)
        {
            // Update keeps running at time scale zero, but Time.deltaTime is then zero, so the
            // timer stands still while paused.
            UpdateTimer();
        }

        UpdateHUDHPSP();
    }

    public void RefreshUI()
    {
        textCoinsCollected.text = "" + gameData.chapterData[chapterNumber].coinsCollected;
        textScore.text = "" + gameData.chapterData[chapterNumber].score;
        textTimer.text = "" + gameData.chapterData[chapterNumber].timeTaken;
    }

    public void PlayerDiedAnimation(GameObject player)
    {
        player.GetComponent<PlayerController>().enabled = false;
        // Input is turned off and the body stopped, so the player cannot move while the death
        // animation plays.
        player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        // Only "M" and "F" pick an animation; any other value plays none, but the sound and the
        // delayed game over still follow.
        if (gameData.sex == "M")
        {
            player.GetComponent<PlayerController>().animator.Play("Die_M");
        }
        else if (gameData.sex == "F")
        {
            player.GetComponent<PlayerController>().animator.Play("Die_F");
        }


        AudioController.instance.DamagedSFX(gameObject.transform.position);
        // Started by name so the player object can be passed in; the 1.5-second wait runs on
        // scaled time.
        StartCoroutine("PauseBeforeReload", player);
    }

    IEnumerator PauseBeforeReload(GameObject player)
    {
        yield return new WaitForSeconds(1.5f);
        PlayerDied(player);
    }

    public void PlayerDied(GameObject player)
    {
        player.SetActive(false);
        GameOver();
    }

    private void PlayerDamaged()
    {
        // Input stays off while the hit reaction plays; PlayerDamagedWait turns it back on after
        // half a second of scaled time.
        player.GetComponent<PlayerController>().enabled = false;
        player.GetComponent<Rigidbody2D>().velocity = Vector2.zero;

        if (gameData.sex == "M")
        {
            player.GetComponent<PlayerController>().animator.SetInteger("State", -5);
        }
        else if (gameData.sex == "F")
        {
            player.GetComponent<PlayerController>().animator.SetInteger("State", 5);
        }

        AudioController.instance.DamagedSFX(gameObject.transform.position);
        StartCoroutine("PlayerDamagedWait");
    }

    IEnumerator PlayerDamagedWait()
    {
        yield return new WaitForSeconds(.5f);
        player.GetComponent<PlayerController>().enabled = true;
    }

    public void UpdateCoinsCollected()
    {
        gameData.chapterData[chapterNumber].coinsCollected++;
        textCoinsCollected.text = "" + gameData.chapterData[chapterNumber].coinsCollected;
        UpdateScore(coinValue);
    }

    public void UpdateScore(int value)
    {
        gameData.chapterData[chapterNumber].score += value;
        textScore.text = "" + gameData.chapterData[chapterNumber].score;
    }

    public void RestartLevel()
    {
        // LoadScene finishes on a later frame, so the HP and SP refill below still runs in this
        // frame.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

        gameData.hp = gameData.hpMax;
        gameData.sp = gameData.spMax;
    }

    private void UpdateTimer()
    {
        gameData.chapterData[chapterNumber].timeTaken += Time.deltaTime;
        // The stored value is a float in seconds, shown truncated: 12.9 appears as 12.
        textTimer.text = "" + (int)gameData.chapterData[chapterNumber].timeTaken;
        
    }

    /// <summary>
    /// A negative value is damage and a positive one heals. From hp 10, a value of -4 leaves 6,
    /// adds 4 to damageTaken, plays the hit reaction and takes 4 off the score. From hp 3, the same
    /// value gives -1, clamped to 0, then death, one more numberOfTimesKilled and -50 score.
    /// </summary>
    public void UpdateHP(int value)
    {
        gameData.hp += value;

        if(value<0)
        {
            if (gameData.hp <= 0)
            {
                gameData.hp = 0;
                // Once dead, further damage is still clamped but adds no kill count and no score
                // loss.
                if (isPlayerDead) return;
                isPlayerDead = true;
                PlayerDiedAnimation(player);
                gameData.chapterData[chapterNumber].numberOfTimesKilled += 1;
                UpdateScore(-50);
                
            }
            else
            {
                // Multiplying by -1 records the damage as a positive amount.
                gameData.chapterData[chapterNumber].damageTaken += value*-1;
                PlayerDamaged();
                UpdateScore(value);// value is negative
                
            }
        }
        

        // Healing skips the branch above, so this upper clamp is its only check.
        if (gameData.hp > gameData.hpMax)
        {
            gameData.hp = gameData.hpMax;
        }
    }

    public void SetHPToZero()
    {
        // Zeroing hp first and then applying -1 always takes the death branch, whatever the
        // current HP.
        gameData.hp = 0;
        UpdateHP(-1);
    }

    /// <summary>
    /// SP is only clamped to the range 0 to spMax; nothing else reacts to it.
    /// </summary>
    public void UpdateSP(int value)
    {
        gameData.sp += value;

        if(gameData.sp>gameData.spMax)
        {
            gameData.sp = gameData.spMax;
        }

        if(gameData.sp <= 0)
        {
            gameData.sp = 0;
        }
    }

    private void UpdateHUDHPSP()
    {
        // HP
        float fractionDisplayHP = ((float)gameData.hp)/30;
        // The bar width is hp divided by 30, so 15 HP scales it to 0.5 and 30 HP to 1.
        hpBar.rectTransform.localScale = new Vector2(1*fractionDisplayHP, 1);
        textHP.text = gameData.hp + "/" + gameData.hpMax;

        //SP
        float fractionDisplaySP = ((float)gameData.sp) / 30;
        // The SP bar uses the same division by 30.
        spBar.rectTransform.localScale = new Vector2(1 * fractionDisplaySP, 1);
        textSP.text = gameData.sp + "/" + gameData.spMax;
    }

    public void TreasureChestUpdate()
    {
        // Stopping the timer fixes timeTaken, which then costs one point per whole second: 83.7
        // seconds takes 83 off the score.
        timerOn = false;
        gameData.chapterData[chapterNumber].coinsCollected += 100;
        textCoinsCollected.text = "" + gameData.chapterData[chapterNumber].coinsCollected;
        UpdateScore(coinValue*100);
        UpdateScore((int)(gameData.chapterData[chapterNumber].timeTaken * -1));
        UpdateHP(15);
        UpdateSP(15);

        
        // The HP and SP bonus is applied before this delayed call, so ChapterComplete records the
        // topped-up HP as healthRemaining.
        Invoke("ChapterComplete",3f);

    }

    public void StopCameraFollow()
    {
        Camera.main.GetComponent<CameraController>().enabled = false;
    }

    public void ActivateEnemySpawner()
    {
        enemySpawner.SetActive(true);
    }

    public void DeactiveEnemySpawner()
    {
        enemySpawner.SetActive(false);
    }

    private void ChapterComplete()
    {
        // The chapter's remaining HP is stored first, so it can be summed with the other chapter
        // figures into the game-wide totals.
        gameData.chapterData[chapterNumber].healthRemaining = gameData.hp;
        gameData.score += gameData.chapterData[chapterNumber].score;
        gameData.healthRemaining += gameData.chapterData[chapterNumber].healthRemaining;
        gameData.coinsCollected += gameData.chapterData[chapterNumber].coinsCollected;
        gameData.numberOfKills += gameData.chapterData[chapterNumber].numberOfKills;
        gameData.timeTaken += gameData.chapterData[chapterNumber].timeTaken;
        gameData.damageTaken += gameData.chapterData[chapterNumber].damageTaken;
        gameData.numberOfTimesKilled += gameData.chapterData[chapterNumber].numberOfTimesKilled;

        // When playChapter is false, the chapter is marked unlocked and a scene named from
        // gameData.character plus "_ChapterComplete" loads; otherwise DataController resets this
        // chapter's data and the chapter select menu loads.
        if (!DataController.instance.gameData.playChapter)
        {

            if (gameData.chapterData[chapterNumber].isUnlocked == false)
            {
                gameData.chapterData[chapterNumber].isUnlocked = true;
            }
            SceneManager.LoadScene(gameData.character + "_ChapterComplete");
        }
        else
        {
            DataController.instance.ResetDataChapter(chapterNumber);
            SceneManager.LoadScene("ChapterSelectMenu");
        }

    }

    public void ShowPausePanel()
    {
        if (panelPause.activeInHierarchy)
        {
            panelPause.SetActive(false);
        }
        panelPause.SetActive(true);
        // Update applies the freeze on its next frame through this flag.
        isPaused = true;
    }

    public void HidePausePanel()
    {
        if (!panelPause.activeInHierarchy)
        {
            panelPause.SetActive(false);
        }
        panelPause.SetActive(false);
        // Clearing the flag lets Update restore normal time on the next frame.
        isPaused = false;
    }

    private void GameOver()
    {
        if(timerOn==true)
        {
            timerOn = false;
        }

        // Pausing here freezes the remaining gameplay behind the game-over panel until a scene
        // change resets the time scale.
        isPaused = true;
        panelGameOver.SetActive(true);
        AudioController.instance.bgMusicOn = false;
        AudioController.instance.GameOverSFX(panelGameOver.transform.position);

    }

    public void LoadMainMenu()
    {
        // In playChapter mode, leaving for the main menu also resets this chapter's data through
        // DataController.
        if(DataController.instance.gameData.playChapter)
        {
            DataController.instance.ResetDataChapter(chapterNumber);
        }
        SceneManager.LoadScene("MainMenu");
    }


}
