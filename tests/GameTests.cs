/*
 * Plays the game end to end by sending text commands and then checks scenes, UI state, saved data,
 * physics and sound output. The constructor gives every test its own empty data folder and starts
 * the game, so each test begins from the first-start state. Do sends commands and fails on any
 * reply other than ok, True or False. The helpers look objects up by name in PlayerLoop.All().
 * Save reads DataController's data, which is what a restart keeps, and Data reads GameController's
 * live level data. Tests that check persistence call Game.Start() again and then read Save. Test
 * parallelization is off because scenes, the player loop, time scale and Console.Out are all
 * static state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh temporary
    /// persistentDataPath before Game.Start. No test can read a game.dat written by another.
    /// </summary>
    public GameTests()
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Game.Start();
    }

    /// <summary>
    /// The regex is anchored, so any reply other than exactly ok, True or False stops the test at
    /// that command.
    /// </summary>
    static void Do(params string[] commands)
    {
        foreach (string command in commands)
            Assert.Matches("^(ok|True|False)$", Game.Command(command));
    }

    /// <summary>
    /// Goes from the main menu into profile select, picks the sex and the character, and creates
    /// the game. It then runs 0.1 seconds of play so the level has been updated before any check.
    /// </summary>
    static void NewGame(string sex, string character) => Do("call MainMenuController.CreateNewGame",
        "call ProfileSelectController.SetCharacterSex " + sex, "call ProfileSelectController.SetCharacter " + character,
        "call ProfileSelectController.CreateNewGame", "run 0.1");

    /// <summary>
    /// First throws when no object has the name, which fails the test. If names repeat, the
    /// earliest object in PlayerLoop.All() order is used.
    /// </summary>
    static GameObject Find(string name) => PlayerLoop.All().First(g => g.name == name);
    static T[] All<T>() => PlayerLoop.All().Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
    static bool Interactable(string button) => Find(button).GetComponent<Button>().interactable;
    static string Text(string name) => Find(name).GetComponent<Text>().text;
    static string Scene => SceneManager.GetActiveScene().name;
    static GameData Save => DataController.instance.gameData;
    static GameData Data => GameController.instance.gameData;
    /// <summary>
    /// Indexes the live chapter list by the chapter number of the running level.
    /// </summary>
    static ChapterData Chapter => Data.chapterData[GameController.instance.chapterNumber];
    static GameObject Player => GameController.instance.player;
    /// <summary>
    /// Reads the animator integer "State" that the tests compare against the numbers the game sets.
    /// </summary>
    static int State(GameObject go) => go.GetComponent<Animator>().GetInteger("State");
    static Vector2 Velocity(GameObject go) => go.GetComponent<Rigidbody2D>().velocity;

    [Fact]
    public void FirstStartCopiesTheDefaultSaveAndTheMainMenuFollowsIt()
    {
        // On first start the default save is written to game.dat. With currentChapter 0, Continue
        // is disabled and Play Chapter is enabled.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "game.dat")));
        Assert.Equal(0, Save.currentChapter);
        Assert.False(Interactable("ButtonContinue"));
        Assert.True(Interactable("ButtonPlayChapter"));
        // Changing the saved music volume directly and running one frame shows that BGMusic takes
        // its volume from the save.
        Save.musicVolume = 0.4f;
        Do("run 0.1");
        Assert.Equal(0.4f, Find("BGMusic").GetComponent<AudioSource>().volume);

        // After a new game the menu flips the two buttons, and Continue loads Warrior_Chapter1 for
        // chapter 1.
        NewGame("M", "Warrior");
        Do("call GameController.LoadMainMenu", "run 0.1");
        Assert.True(Interactable("ButtonContinue"));
        Assert.False(Interactable("ButtonPlayChapter"));
        Do("call MainMenuController.LoadSaveGameScene");
        Assert.Equal("Warrior_Chapter1", Scene);
    }

    [Fact]
    public void NewGameInProfileSelectIsSavedAndItsChapterLoaded()
    {
        // The chosen sex and character buttons become non-interactable while the other choices
        // stay enabled.
        Do("call MainMenuController.CreateNewGame", "call ProfileSelectController.SetCharacterSex F",
            "call ProfileSelectController.SetCharacter Thief");
        Assert.False(Interactable("ButtonFemale"));
        Assert.True(Interactable("ButtonMale"));
        Assert.False(Interactable("ButtonThief"));
        Assert.True(Interactable("ButtonWarrior"));
        Do("call ProfileSelectController.CreateNewGame");
        Assert.Equal("Thief_Chapter6", Scene);

        // The restart reloads game.dat: a Thief starts at chapter 6 with 30 hp and 30 sp.
        Game.Start();
        Assert.Equal(("F", "Thief", 6, 30, 30), (Save.sex, Save.character, Save.currentChapter, Save.hp, Save.sp));
    }

    [Fact]
    public void OptionsSaveTheButtonsAndTheVolumesAsTenths()
    {
        // Slider positions are tenths, so positions 5 and 3 show as "5" and "3" and are saved as
        // 0.5 and 0.3. SetButtonSize False leaves only ButtonSizeDefault interactable.
        Do("call MenuController.LoadScene Options", "call OptionsController.SetButtonSize False", "slider SliderMusic 5", "slider SliderSound 3");
        Assert.True(Interactable("ButtonSizeDefault"));
        Assert.False(Interactable("ButtonSizeSmall"));
        Assert.Equal(("5", "3"), (Text("TextMusicVolume"), Text("TextSoundVolume")));

        Game.Start();
        Assert.Equal((false, 0.5f, 0.3f), (Save.buttonSizeIsDefault, Save.musicVolume, Save.soundVolume));
    }

    [Theory]
    [InlineData(true, true, "PanelMobileUIDD")]
    [InlineData(false, true, "PanelMobileUISD")]
    [InlineData(true, false, "PanelMobileUIDI")]
    [InlineData(false, false, "PanelMobileUISI")]
    public void TheLevelShowsTheMobilePanelOfTheSavedSizeAndLayout(bool size, bool layout, string panel)
    {
        // Each size and layout pair must activate exactly one PanelMobileUI panel. The size letter
        // comes first and the layout letter second, so size false with layout true gives
        // PanelMobileUISD.
        Do("call MenuController.LoadScene Options", "call OptionsController.SetButtonSize " + size, "call OptionsController.SetButtonLayout " + layout);
        Do("call MenuController.LoadScene ProfileSelect", "call ProfileSelectController.SetCharacter Warrior", "call ProfileSelectController.CreateNewGame", "run 0.1");
        Assert.Equal(new[] { panel }, PlayerLoop.All().Where(g => g.name.StartsWith("PanelMobileUI") && g.activeSelf).Select(g => g.name));
    }

    [Fact]
    public void TheHudShowsTheChapterTheTimerAndTheBars()
    {
        // After 2 seconds the timer reads "2". SP goes from 30 to 15, which shows as "15/30" and
        // scales the bar to 15/30 = 0.5.
        NewGame("M", "Warrior");
        Do("run 2", "call GameController.UpdateSP -15");
        Assert.Equal(("0", "0", "2"), (Text("TextCoins"), Text("TextScore"), Text("TextTimer")));
        Assert.Equal(("30/30", "15/30"), (Text("TextHP"), Text("TextSP")));
        Assert.Equal(0.5f, Find("SPBar").transform.localScale.x);
    }

    [Fact]
    public void ThePlayerMovesFacesAndJumpsTwiceAfterTheDelay()
    {
        NewGame("F", "Warrior");
        // Half a second of axis -1 moves the player past x -2 and flips the sprite. The mobile
        // right button moves the player back past 0, and Stop leaves state 1.
        Do("axis Horizontal -1", "run 0.5", "axis Horizontal 0");
        Assert.True(Player.transform.position.x < -2);
        Assert.True(Player.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(2, State(Player));
        Do("call MobileUIController.OnPressMobileButtonRight", "run 0.5", "call MobileUIController.OnPressMobileStop");
        Assert.True(Player.transform.position.x > 0);
        Assert.False(Player.GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(1, State(Player));

        Do("press Jump");
        Assert.Equal((6f, 3), (Velocity(Player).y, State(Player)));
        var body = Player.GetComponent<Rigidbody2D>();
        // Velocity is zeroed before each press, so a refused jump reads 0. A press 0.1 s after the
        // first jump is refused, one 0.2 s later gives 6, and one 0.1 s after that is refused
        // again.
        float[] jumps = new[] { 0.1f, 0.2f, 0.1f }.Select(wait =>
        {
            Do("run " + wait);
            body.velocity = Vector2.zero;
            Do("press Jump");
            return body.velocity.y;
        }).ToArray();
        Assert.Equal(new[] { 0f, 6f, 0f }, jumps);
    }

    [Fact]
    public void AttacksFaceThePlayersWayCostSpAndHurtEnemies()
    {
        NewGame("M", "Warrior");
        // An attack after facing left gives state -4 and a single weapon with flipDirection set.
        // The weapon's x scale is -1 after a tick, and the weapon is gone 0.6 s after the press.
        Do("axis Horizontal -1", "run 0.1", "axis Horizontal 0", "press Fire1");
        Assert.Equal(-4, State(Player));
        Assert.True(Assert.Single(All<WeaponController>()).flipDirection);
        Do("run 0.1");
        Assert.Equal(-1, All<WeaponController>()[0].transform.localScale.x);
        Do("run 0.5");
        Assert.Empty(All<WeaponController>());

        // Two Fire2 presses and one Fire3 press leave sp at 0 and only one object each for
        // SPAttack1 and SPAttack2.
        Do("press Fire2", "press Fire3", "press Fire2");
        Assert.Equal(0, Data.sp);
        Assert.Single(PlayerLoop.All(), g => g.name == "SPAttack1");
        Assert.Single(PlayerLoop.All(), g => g.name == "SPAttack2");
        Do("call MobileUIController.OnPressMobileButtonSPAttack1", "call MobileUIController.OnPressMobileButtonSPAttack2", "call GameController.UpdateSP 30");
        Assert.Equal(30, Data.sp);

        EnemyController enemy = Find("Enemy").GetComponent<EnemyController>();
        // The short step right turns the player back toward the enemy. Striking from 1.5 units to
        // its left then leaves the enemy with 2 hp.
        Do("run 0.5", "axis Horizontal 1", "run 0.02", "axis Horizontal 0");
        Do($"place Player {enemy.transform.position.x - 1.5f} 1", "press Fire1", "run 0.1");
        Assert.Equal(2, enemy.hp);
    }

    [Fact]
    public void AnEnemyPatrolsTurnsAfterAnIdlePauseThenChasesAndStrikes()
    {
        NewGame("M", "Warrior");
        GameObject enemy = Find("Enemy");
        // The enemy stays idle for the first 1.9 s, with velocity 0 and state 0. By 3.9 s it
        // patrols left at -2 with its sprite flipped.
        Do("run 1.9");
        Assert.Equal((0f, 0), (Velocity(enemy).x, State(enemy)));
        Do("run 2");
        Assert.Equal((-2f, 1), (Velocity(enemy).x, State(enemy)));
        Assert.True(enemy.GetComponent<SpriteRenderer>().flipX);

        // A player 4 units to its left switches the enemy to state 2. After 2 s its strike has
        // taken hp from 30 to 25 and recorded 5 damage.
        Do($"place Player {enemy.transform.position.x - 4} 1", "run 0.1");
        Assert.Equal(2, State(enemy));
        Do("run 2");
        Assert.Equal((25, 5), (Data.hp, Chapter.damageTaken));
    }

    [Fact]
    public void TheShooterAndTheEnemyWeaponHurtThePlayer()
    {
        NewGame("M", "Warrior");
        // Standing at x 24.8 costs 4 hp within 0.1 s (30 to 26), and 1.5 s later the hp is 21 with
        // the Shooter sprite flipped.
        Do("place Player 24.8 1", "run 0.1");
        Assert.Equal(26, Data.hp);
        Do("run 1.5");
        Assert.True(Find("Shooter").GetComponent<SpriteRenderer>().flipX);
        Assert.Equal(21, Data.hp);

        Do("place Player 0 1", "place WeaponEnemy 20 1", "run 0.1");
        Assert.Equal(20, Find("EnemyWeapon").transform.position.x);
        Do("run 5");
        Assert.Empty(All<EnemyWeaponController>());
        Assert.Contains(All<ProjectileController>(), p => Velocity(p.gameObject).x > 0);
    }

    [Fact]
    public void AHitEnemyPlaysHitAndAKilledOneCountsAndIsGone()
    {
        NewGame("M", "Warrior");
        EnemyController enemy = Find("Enemy").GetComponent<EnemyController>();
        // A -1 hit plays the Hit animation and a further -5 kills the enemy. After 2.1 s the
        // object compares equal to null, and the chapter shows 50 score and 1 kill.
        Do("call EnemyController.UpdateHP -1");
        Assert.True(enemy.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hit"));
        Do("call EnemyController.UpdateHP -5", "run 2.1");
        Assert.True(enemy == null);
        Assert.Equal((50, 1), (Chapter.score, Chapter.numberOfKills));
    }

    [Fact]
    public void DamageThenDeathShowsGameOverAndRestartRefills()
    {
        NewGame("F", "Warrior");
        // A -10 hit gives 20 hp, -10 score, 10 damage taken and state 5. Falling to y -5 then
        // drops hp to 0, counts one death and takes the score to -60.
        Do("call GameController.UpdateHP -10");
        Assert.Equal((20, -10, 10, 5), (Data.hp, Chapter.score, Chapter.damageTaken, State(Player)));
        Do("call GameController.UpdateSP -10", "place Player 50 -5", "run 1");
        Assert.Equal((0, 1, -60), (Data.hp, Chapter.numberOfTimesKilled, Chapter.score));
        Assert.False(Find("PanelGameOver").activeSelf);
        // The game-over panel appears between 1 and 1.6 s after the fall. It hides the player and
        // sets both the time scale and the level audio volume to 0.
        Do("run 0.6");
        Assert.True(Find("PanelGameOver").activeSelf);
        Assert.False(Player.activeSelf);
        Assert.Equal((0f, 0f), (Time.timeScale, Find("Audio").GetComponent<AudioSource>().volume));

        // Restart refills hp and sp to 30 and sets time back to scale 1. An enemy dropped to y -5
        // is then removed.
        Do("call GameController.RestartLevel", "run 0.1");
        Assert.Equal((30, 30, 1f), (Data.hp, Data.sp, Time.timeScale));
        Assert.False(Find("PanelGameOver").activeSelf);
        Do("place Enemy 50 -5", "run 0.1");
        Assert.DoesNotContain(PlayerLoop.All(), g => g.name == "Enemy");
    }

    [Fact]
    public void PickupsRestoreUpToTheMaxAndCoinsCount()
    {
        NewGame("M", "Warrior");
        // Hp 30-15 = 15, and the potion at x 5 brings it to 25 and disappears. Later gains stop at
        // the 30 maximum for both hp and sp.
        Do("call GameController.UpdateHP -15", "place Player 5 1", "run 0.1");
        Assert.Equal(25, Data.hp);
        Assert.DoesNotContain(PlayerLoop.All(), g => g.name == "HPPotion");
        Do("call GameController.UpdateHP 20", "call GameController.UpdateSP 50", "call GameController.UpdateCoinsCollected");
        Assert.Equal((30, "30/30", 30), (Data.hp, Text("TextHP"), Data.sp));
        Assert.Equal((1, -5, "1"), (Chapter.coinsCollected, Chapter.score, Text("TextCoins")));
    }

    [Fact]
    public void PauseStopsTimeAndLoadMainMenuKeepsTheGame()
    {
        NewGame("M", "Warrior");
        // While paused the time scale is 0, so a 1 s run leaves timeTaken unchanged. After
        // unpausing, timeTaken grows again, and LoadMainMenu writes the chapter and its time into
        // the save.
        Do("call GameController.ShowPausePanel");
        float time = Chapter.timeTaken;
        Do("run 1");
        Assert.Equal((0f, time, true), (Time.timeScale, Chapter.timeTaken, Find("PanelPause").activeSelf));
        Do("call GameController.HidePausePanel", "run 1");
        Assert.True(Chapter.timeTaken > time + 0.9f);
        Do("call GameController.LoadMainMenu");
        Assert.Equal(("MainMenu", 1), (Scene, Save.currentChapter));
        Assert.True(Save.chapterData[1].timeTaken > 1);

        // A coin collected after Continue and RefreshData is still in chapter 1 after LoadMainMenu
        // and a restart.
        Do("call MainMenuController.LoadSaveGameScene", "call DataController.RefreshData", "call GameController.UpdateCoinsCollected", "call GameController.LoadMainMenu");
        Game.Start();
        Assert.Equal(1, Save.chapterData[1].coinsCollected);
    }

    [Fact]
    public void LoadMainMenuResetsAChapterPlayedAlone()
    {
        NewGame("M", "Warrior");
        // CreateChapterData marks a chapter as played alone. LoadMainMenu then clears
        // currentChapter, playChapter and the chapter's time instead of keeping them.
        Do("call DataController.CreateChapterData 1", "run 1", "call GameController.LoadMainMenu");
        Assert.Equal((0, false), (Save.currentChapter, Save.playChapter));
        Assert.True(Save.chapterData[1].timeTaken < 0.05f);
    }

    [Fact]
    public void TheTreasureChestCompletesTheChapter()
    {
        NewGame("M", "Thief");
        // After the chest, the Thief has 100 coins, 25 hp and 25 sp, and the score is 1000 minus
        // the 20 damage minus the whole seconds played. The timer then stays frozen, and the scene
        // changes between 2.9 and 3.1 s, saving the score and unlocking chapter 6.
        Do("run 2", "call GameController.UpdateHP -20", "call GameController.UpdateSP -20", "call GameController.TreasureChestUpdate");
        float time = Chapter.timeTaken;
        Assert.Equal((100, 1000 - 20 - (int)time, 25, 25), (Chapter.coinsCollected, Chapter.score, Data.hp, Data.sp));
        Do("run 2.9");
        Assert.Equal(time, Chapter.timeTaken);
        Do("run 0.2");
        Assert.Equal("Thief_ChapterComplete", Scene);
        Assert.Equal((980 - (int)time, 100, true), (Save.score, Save.coinsCollected, Save.chapterData[6].isUnlocked));
    }

    [Fact]
    public void TheTreasureChestOfAChapterPlayedAloneResetsItAndGoesToChapterSelect()
    {
        NewGame("M", "Thief");
        // When the chapter is played alone, the chest leads to ChapterSelectMenu and clears
        // chapter 6's score, its unlock and currentChapter.
        Do("call DataController.CreateChapterData 6", "call GameController.TreasureChestUpdate", "run 3.1");
        Assert.Equal("ChapterSelectMenu", Scene);
        Assert.Equal((0, 0, false), (Save.currentChapter, Save.chapterData[6].score, Save.chapterData[6].isUnlocked));
    }

    [Fact]
    public void SaveDataCallsKeepWhatIsSavedAcrossARestart()
    {
        // CreateChapterData writes currentChapter 4 and playChapter true, so both survive the
        // restart.
        Do("call DataController.CreateChapterData 4");
        Game.Start();
        Assert.Equal((4, true), (Save.currentChapter, Save.playChapter));
        Save.chapterData[2].isUnlocked = true;
        Save.recordsData.thiefHighestScore = 5;
        Save.chapterData[2].score = 7;
        // ResetDataChapter 2 zeroes that chapter's score and currentChapter but keeps the unlock
        // stored by SaveData.
        Do("call DataController.SaveData", "call DataController.ResetDataChapter 2");
        Game.Start();
        Assert.Equal("True", Game.Command("call DataController.isUnlocked 2"));
        Assert.Equal((0, 0), (Save.chapterData[2].score, Save.currentChapter));

        Save.score = 9;
        Do("call DataController.RefreshData", "call DataController.ResetDataTheEnd");
        Game.Start();
        Assert.Equal((0, true, 5), (Save.score, Save.chapterData[2].isUnlocked, Save.recordsData.thiefHighestScore));
        // A full reset leaves only chapter 0 unlocked, zeroes the records and sets the least-time
        // record to 9999999.
        Do("call DataController.ResetData");
        Game.Start();
        Assert.Equal((false, true, 0, 9999999f), (Save.chapterData[2].isUnlocked, Save.chapterData[0].isUnlocked,
            Save.recordsData.thiefHighestScore, Save.recordsData.thiefLeastTimeTaken));
    }

    [Fact]
    public void TheCameraFollowsTheBackgroundWrapsAndTheSpawnerSwitches()
    {
        NewGame("M", "Warrior");
        // The camera follows the player to x 50 with the background at 45. After StopCameraFollow
        // the camera stays at 50 when the player moves.
        Do("place Player 50 1", "run 0.1");
        Assert.Equal((50f, 45f), (Find("Main Camera").transform.position.x, Find("Background").transform.position.x));
        Do("call GameController.StopCameraFollow", "place Player 10 1", "run 0.1");
        Assert.Equal(50f, Find("Main Camera").transform.position.x);

        // SpawnedEnemy stays inactive until the spawner is activated. Half a second later it is
        // left of x 40, and deactivating the spawner hides it again.
        Assert.False(Find("SpawnedEnemy").activeInHierarchy);
        Do("call GameController.ActivateEnemySpawner", "run 0.5");
        Assert.True(Find("SpawnedEnemy").transform.position.x < 40);
        Do("call GameController.DeactiveEnemySpawner");
        Assert.False(Find("SpawnedEnemy").activeInHierarchy);
    }

    [Fact]
    public void MenusLoadScenesAndShowTheLoadingPanel()
    {
        Do("call MenuController.LoadScene Options");
        Assert.Equal("Options", Scene);
        Do("call MenuController.LoadScene MainMenu", "call LoadingController.ShowLoading");
        Assert.True(Find("PanelLoading").activeSelf);
    }

    [Fact]
    public void SoundsPlayAtTheSavedVolumesUntilGameOver()
    {
        // Music slider 5 sets the level audio to 0.5, and sound slider 3 sets every clip's volume
        // to 0.3.
        Do("call MenuController.LoadScene Options", "slider SliderMusic 5", "slider SliderSound 3", "call MenuController.LoadScene MainMenu");
        NewGame("M", "Warrior");
        Assert.Equal(0.5f, Find("Audio").GetComponent<AudioSource>().volume);
        // Each played sound is written to the console as "[sound] clip at (...) volume ...". The
        // capture is restored in finally so a failing command cannot leave Console.Out redirected
        // for later tests.
        var output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { Do("press Fire1", "press Fire2", "call GameController.UpdateHP -5", "place Player 5 1", "run 0.1", "call GameController.SetHPToZero", "run 2"); }
        finally { Console.SetOut(console); }
        foreach (string clip in new[] { "w_bAttack", "w_spAttack", "damaged", "potionPickup", "gameOver" })
            Assert.Matches($@"\[sound\] {clip} at \(.*\) volume 0\.3", output.ToString());
        Assert.Equal(0f, Find("Audio").GetComponent<AudioSource>().volume);
    }
}
