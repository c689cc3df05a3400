/*
 * Reports player presence to the owning enemy's EnemyController through this trigger:
 * PlayerDetected when a Player-tagged collider enters, PlayerDetectedFalse when it leaves.
 */
using UnityEngine;

public class EnemyPlayerDetection : MonoBehaviour
{
    public GameObject enemy;

    private EnemyController enemyController;

    // Start is called before the first frame update
    void Start()
    {
        enemyController = enemy.GetComponentInParent<EnemyController>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            enemyController.PlayerDetected();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Only Player-tagged colliders count, so other objects leaving never clear detection.
        if (collision.gameObject.CompareTag("Player"))
        {
            enemyController.PlayerDetectedFalse();
        }
    }
}
