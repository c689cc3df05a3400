/*
 * Plays the player's sound effects and keeps the level music at the saved volume. The first
 * instance becomes the static instance. Update copies DataController's musicVolume to the music
 * each frame, or mutes it while bgMusicOn is off. Each effect method plays one clip from
 * playerAudio at a point, at the saved soundVolume.
 */
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController instance;
    public PlayerAudio playerAudio;
    public AudioSource bgMusic;
    public bool bgMusicOn = true;

    private void Awake()
    {
        // A later AudioController leaves instance pointing to the first one.
        if (instance == null)
        {
            instance = this;
        }
    }

    void Update()
    {
        if (bgMusicOn)
        {
            // Read every frame, so a volume changed in the options applies on the next frame.
            bgMusic.volume = DataController.instance.gameData.musicVolume;
        }
        else
        {
            bgMusic.volume = 0;
        }
    }

    public void DamagedSFX(Vector3 position)
    {
        PlaySFX(playerAudio.damaged, position);
    }

    public void GameOverSFX(Vector3 position)
    {
        PlaySFX(playerAudio.gameOver, position);
    }

    public void PlayerWarriorBAttackSFX(Vector3 position)
    {
        PlaySFX(playerAudio.w_bAttack, position);
    }

    public void PlayerWarriorSpAttack1SFX(Vector3 position)
    {
        PlaySFX(playerAudio.w_spAttack, position);
    }

    public void PlayerPotionCollectedSFX(Vector3 position)
    {
        PlaySFX(playerAudio.potionPickup, position);
    }

    private void PlaySFX(AudioClip clip, Vector3 position)
    {
        AudioSource.PlayClipAtPoint(clip, position, DataController.instance.gameData.soundVolume);
    }
}
