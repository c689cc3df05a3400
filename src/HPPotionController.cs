/*
 * Health pickup: when the Player touches it, it plays the potion sound at its own position, adds
 * restoreValue to HP through GameController, then removes itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HPPotionController : MonoBehaviour
{
    public int restoreValue;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            AudioController.instance.PlayerPotionCollectedSFX(gameObject.transform.position);
            GameController.instance.UpdateHP(restoreValue);
            Destroy(gameObject);
        }
    }
}
