// The game's scenes in code, each what the engine's scene file would hold, with plain values.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The ground sits on this layer, and the player's whatIsGround mask is 1 &lt;&lt; 8, which is
    /// 256, so it matches only this layer.
    /// </summary>
    public const int GroundLayer = 8;

    public static void AddAll()
    {
        SceneManager.AddScene("MainMenu", MainMenu);
        SceneManager.AddScene("ProfileSelect", ProfileSelect);
        SceneManager.AddScene("Options", Options);
        // Chapter select and the two completion scenes have empty builders, so they build no
        // objects.
        SceneManager.AddScene("ChapterSelectMenu", () => { });
        for (int n = 1; n <= 10; n++)
        {
            // Chapters 1 to 5 belong to the Warrior and 6 to 10 to the Thief; for example, n = 7
            // gives Thief_Chapter7.
            string character = n <= 5 ? "Warrior" : "Thief";
            // The lambda captures this copy, because the for loop shares n across passes;
            // capturing n itself would build every level as chapter 11.
            int chapter = n;
            SceneManager.AddScene(character + "_Chapter" + n, () => Level(chapter));
        }
        SceneManager.AddScene("Warrior_ChapterComplete", () => { });
        SceneManager.AddScene("Thief_ChapterComplete", () => { });
    }

    /// <summary>
    /// Sets the tag, then the parent, then the position relative to that parent (relative to the
    /// world when there is none), then the active state.
    /// </summary>
    static GameObject Make(string name, float x = 0, float y = 0, GameObject parent = null, string tag = "Untagged", bool active = true)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.parent = parent == null ? null : parent.transform;
        go.transform.localPosition = new Vector3(x, y, 0);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The offset shifts the box only along x, as the weapon boxes need to reach in front of the
    /// body.
    /// </summary>
    static BoxCollider2D Box(GameObject go, float width, float height, bool isTrigger = false, float offsetX = 0)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = isTrigger;
        box.offset = new Vector2(offsetX, 0);
        return box;
    }

    static Button MakeButton(string name) => Make(name).AddComponent<Button>();
    static Text MakeText(string name) => Make(name).AddComponent<Text>();
    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// The slider's new value is dropped, because changed takes no argument.
    /// </summary>
    static Slider MakeSlider(string name, Action changed)
    {
        var slider = Make(name).AddComponent<Slider>();
        slider.onValueChanged = value => changed();
        return slider;
    }

    /// <summary>
    /// Each controller field is tied to an object with a name of its own, so Find, Show and call
    /// can reach it by that name; PanelLoading starts hidden.
    /// </summary>
    static void MainMenu()
    {
        var music = Make("BGMusic");
        music.AddComponent<AudioSource>().clip = Clip("menuMusic");
        var menu = Make("MainMenu");
        var main = menu.AddComponent<MainMenuController>();
        main.bgMusic = music;
        main.continueButton = MakeButton("ButtonContinue");
        main.playChapterButton = MakeButton("ButtonPlayChapter");
        menu.AddComponent<MenuController>();
        menu.AddComponent<LoadingController>().panelLoading = Make("PanelLoading", active: false);
    }

    static void ProfileSelect()
    {
        var profile = Make("ProfileSelect").AddComponent<ProfileSelectController>();
        profile.sexMaleButton = MakeButton("ButtonMale");
        profile.sexFemaleButton = MakeButton("ButtonFemale");
        profile.characterWarriorButton = MakeButton("ButtonWarrior");
        profile.characterThiefButton = MakeButton("ButtonThief");
        profile.gameObject.AddComponent<MenuController>();
    }

    static void Options()
    {
        var options = Make("Options").AddComponent<OptionsController>();
        options.buttonSizeDefault = MakeButton("ButtonSizeDefault");
        options.buttonSizeSmall = MakeButton("ButtonSizeSmall");
        options.buttonLayoutDefault = MakeButton("ButtonLayoutDefault");
        options.buttonLayoutInverse = MakeButton("ButtonLayoutInverse");
        options.musicVolumeSlider = MakeSlider("SliderMusic", options.SetMusicVolume);
        options.soundFXVolumeSlider = MakeSlider("SliderSound", options.SetSoundVolume);
        options.musicVolumeText = MakeText("TextMusicVolume");
        options.soundFXVolumeText = MakeText("TextSoundVolume");
        options.gameObject.AddComponent<MenuController>();
    }

    /// <summary>
    /// Every chapter gets the same layout; only GameController.chapterNumber differs.
    /// </summary>
    static void Level(int chapter)
    {
        // Centred at x 25 and 70 wide, the ground spans x −10 to 60, and its top is at y 0.5.
        var ground = Make("Ground", 25, 0, tag: "Tiles");
        ground.layer = GroundLayer;
        Box(ground, 70, 1);

        var player = Make("Player", 0, 1, tag: "Player");
        player.AddComponent<SpriteRenderer>();
        player.AddComponent<Animator>();
        player.AddComponent<Rigidbody2D>();
        // At y 1 with a height of 1.2, the player's box reaches down to 0.4, so it already
        // overlaps the ground's top at 0.5.
        Box(player, 1, 1.2f);
        var pc = player.AddComponent<PlayerController>();
        pc.characterMaleSprite = new Sprite { name = "CharacterMale" };
        pc.characterFemaleSprite = new Sprite { name = "CharacterFemale" };
        pc.speedBoost = 5;
        pc.jumpSpeed = 300;
        // Feet sits 0.6 below the player, at y 0.4; a 0.5 by 0.2 box there (boxWidth, boxHeight)
        // spans y 0.3 to 0.5 and so touches the ground's top.
        pc.feet = Make("Feet", 0, -0.6f, player).transform;
        pc.boxWidth = 0.5f;
        pc.boxHeight = 0.2f;
        pc.whatIsGround = 1 << GroundLayer;
        pc.delayForDoubleJump = 0.2f;
        // The basic attack and the two special attacks are weapon prefabs dealing 1, 2 and 3; the
        // two specials cost 10 and 20 SP.
        pc.bAttack = Weapon("BAttack", 1);
        pc.spAttack1 = Weapon("SPAttack1", 2);
        pc.spAttack2 = Weapon("SPAttack2", 3);
        pc.spAttack1Cost = 10;
        pc.spAttack2Cost = 20;

        // Tagged MainCamera so that Camera.main finds it.
        var camera = Make("Main Camera", 0, 1, tag: "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>().player = player.transform;
        var background = Make("Background");
        background.AddComponent<SpriteRenderer>().bounds = new Bounds(Vector3.zero, new Vector3(20, 10, 0));
        var parallax = background.AddComponent<Parallax>();
        parallax.camera = camera;
        parallax.parallaxEffect = 0.5f;

        var audio = Make("Audio");
        var sound = audio.AddComponent<AudioController>();
        sound.bgMusic = audio.AddComponent<AudioSource>();
        sound.bgMusic.clip = Clip("levelMusic");
        // PlayerAudio holds the clips that AudioController's effect methods play.
        sound.playerAudio = new PlayerAudio
        {
            coinPickup = Clip("coinPickup"), damaged = Clip("damaged"), potionPickup = Clip("potionPickup"),
            w_bAttack = Clip("w_bAttack"), w_spAttack = Clip("w_spAttack"), treasureChest = Clip("treasureChest"), gameOver = Clip("gameOver")
        };

        var game = Make("GameController").AddComponent<GameController>();
        game.chapterNumber = chapter;
        // The level takes its gameData from DataController, so DataController.instance must exist
        // before any level is built; Game.Start makes it.
        game.gameData = DataController.instance.gameData;
        game.coinValue = 10;
        game.restartDelay = 1.5f;
        game.player = player;
        // The pause and game-over panels start hidden, and because their names begin with Panel,
        // Show reports them.
        game.panelPause = Make("PanelPause", active: false);
        game.panelGameOver = Make("PanelGameOver", active: false);
        game.panelMobileUIDD = Make("PanelMobileUIDD");
        game.panelMobileUISD = Make("PanelMobileUISD");
        game.panelMobileUIDI = Make("PanelMobileUIDI");
        game.panelMobileUISI = Make("PanelMobileUISI");
        game.textCoinsCollected = MakeText("TextCoins");
        game.textScore = MakeText("TextScore");
        game.textTimer = MakeText("TextTimer");
        game.textHP = MakeText("TextHP");
        game.textSP = MakeText("TextSP");
        game.hpBar = Make("HPBar").AddComponent<Image>();
        game.spBar = Make("SPBar").AddComponent<Image>();
        Make("MobileUI").AddComponent<MobileUIController>().player = player;

        // A potion on the ground at x 5 that restores 10, and a trigger pit at x 50 below the
        // ground.
        Potion(Make("HPPotion", 5, 1));
        var pit = Make("Pit", 50, -5);
        Box(pit, 10, 2, true);
        pit.AddComponent<GarbageController>();

        // The order matters: Enemy reads drops[0] as the HP potion, drops[1] as the SP potion and
        // drops[2] as the coin.
        var drops = new[] { Potion(GameObject.Prefab("HPPotionDrop")), Pickup("SPPotionDrop"), Pickup("CoinDrop") };
        var projectile = GameObject.Prefab("Projectile");
        projectile.AddComponent<Rigidbody2D>();
        Box(projectile, 0.5f, 0.5f, true);
        // Shots fly at 8 along x and take 3 HP from the player on touch.
        var shot = projectile.AddComponent<ProjectileController>();
        shot.speed = 8;
        shot.damage = 3;

        // Enemy patrols at speed 2 around x 15. Shooter has speed 0, so Enemy gives it no
        // detection or attack-range boxes; it gets the ProjectileAttack zone below instead.
        Enemy("Enemy", 15, 2, player, drops, null);
        var shooter = Enemy("Shooter", 30, 0, player, drops, null);
        var zone = Make("ProjectileAttack", 0, 0, shooter.gameObject);
        // As a child of Shooter at x 30, the 12-wide zone spans x 24 to 36.
        Box(zone, 12, 3, true);
        var shooting = zone.AddComponent<EnemyProjectileAttack>();
        shooting.enemy = shooter.gameObject;
        shooting.projectile = shot;
        // Shots start one unit to the left or right of the shooter.
        shooting.leftSpawnPosition = Make("LeftSpawn", -1, 0, shooter.gameObject).transform;
        shooting.rightSpawnPosition = Make("RightSpawn", 1, 0, shooter.gameObject).transform;
        shooting.projectileAudioSFX = Clip("projectile");
        shooting.attackTime = 50;

        // An enemy weapon at x 24 whose Swing state turns to Off after 5 seconds; it belongs to
        // the standing WeaponEnemy at the same x.
        var weapon = Make("EnemyWeapon", 24, 1);
        weapon.AddComponent<SpriteRenderer>();
        weapon.AddComponent<Rigidbody2D>();
        Box(weapon, 2, 1, true);
        var swing = weapon.AddComponent<Animator>();
        swing.state = "Swing";
        swing.clips["Swing"] = (5, "Off");
        var enemyWeapon = weapon.AddComponent<EnemyWeaponController>();
        enemyWeapon.enemy = Enemy("WeaponEnemy", 24, 0, player, drops, null).transform;
        enemyWeapon.damage = 4;
        enemyWeapon.hasProjectile = true;
        enemyWeapon.projectile = shot;

        // The spawner starts inactive, so SpawnedEnemy and its bounds, made as its children, stay
        // inactive until enemySpawner is activated.
        var spawner = Make("EnemySpawner", active: false);
        Enemy("SpawnedEnemy", 40, 2, player, drops, spawner).bossSpawn = true;
        game.enemySpawner = spawner;
    }

    /// <summary>
    /// A player weapon's Swing lasts 0.3 seconds and then turns to Off, the state on which
    /// WeaponController destroys the object.
    /// </summary>
    static WeaponController Weapon(string name, int damage)
    {
        var weapon = GameObject.Prefab(name);
        var animator = weapon.AddComponent<Animator>();
        animator.state = "Swing";
        animator.clips["Swing"] = (0.3f, "Off");
        weapon.AddComponent<Rigidbody2D>();
        // The 1 by 1 box sits one unit ahead. When WeaponController sets localScale x to −1, Box
        // multiplies the offset by the scale, so the box moves one unit behind instead.
        Box(weapon, 1, 1, true, 1);
        var controller = weapon.AddComponent<WeaponController>();
        controller.damage = damage;
        return controller;
    }

    static GameObject Potion(GameObject potion)
    {
        Box(potion, 0.5f, 0.5f, true);
        potion.AddComponent<HPPotionController>().restoreValue = 10;
        return potion;
    }

    /// <summary>
    /// These drops get only a sprite and a trigger box, with no script added here.
    /// </summary>
    static GameObject Pickup(string name)
    {
        var pickup = GameObject.Prefab(name);
        pickup.AddComponent<SpriteRenderer>();
        Box(pickup, 0.5f, 0.5f, true);
        return pickup;
    }

    // A patrolling enemy between bounds 3 to each side; one that moves also detects, chases and strikes the player.
    static EnemyController Enemy(string name, float x, float speed, GameObject player, GameObject[] drops, GameObject parent)
    {
        // The tag Enemy is what WeaponController checks before dealing damage.
        var body = Make(name, x, 1, parent, "Enemy");
        body.AddComponent<SpriteRenderer>();
        body.AddComponent<Animator>();
        body.AddComponent<Rigidbody2D>();
        Box(body, 1, 1.2f);
        var enemy = body.AddComponent<EnemyController>();
        enemy.hpMax = 3;
        enemy.speed = speed;
        enemy.runSpeed = 3;
        enemy.minIdleTime = 1;
        enemy.maxIdleTime = 2;
        enemy.deathValue = 50;
        enemy.damage = 5;
        enemy.player = player.transform;
        // The patrol bounds lie 3 to each side, so x 15 gives 12 and 18; they are not children of
        // the body, so they stay put while it moves.
        enemy.leftBound = Make(name + "LeftBound", x - 3, 1, parent).transform;
        enemy.rightBound = Make(name + "RightBound", x + 3, 1, parent).transform;
        enemy.hpBarAnchor = Make("HPBarAnchor", 0, 1, body).transform;
        enemy.spawnHPPotion = drops[0];
        enemy.spawnSPPotion = drops[1];
        enemy.spawnCoin = drops[2];
        // The 2.5 by 1 AttackBox reaches 1.25 to each side of the body.
        enemy.attackCollisionBox = Make("AttackBox", 0, 0, body);
        Box(enemy.attackCollisionBox, 2.5f, 1, true);
        enemy.attackCollisionBox.AddComponent<EnemyAttack>().enemy = body;
        // Detection reaches 4 to each side and the attack range 1; a standing enemy gets neither.
        if (speed != 0)
        {
            var detection = Make("Detection", 0, 0, body);
            Box(detection, 8, 2, true);
            detection.AddComponent<EnemyPlayerDetection>().enemy = body;
            var range = Make("AttackRange", 0, 0, body);
            Box(range, 2, 2, true);
            range.AddComponent<EnemyAttackPlayerDetection>().enemy = body;
        }
        return enemy;
    }
}
