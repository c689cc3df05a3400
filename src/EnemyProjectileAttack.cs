/*
 * Makes a stationary ranged enemy fire at the player while the player stays inside this trigger.
 * The trigger callbacks set playerDetected and switch the enemy's staticAttack, which makes
 * EnemyController stand still and face the player. Update then counts frames and, every attackTime
 * frames, spawns a projectile on the side the enemy's sprite faces.
 */
using UnityEngine;

public class EnemyProjectileAttack : MonoBehaviour
{
    public GameObject enemy;
    public ProjectileController projectile;
    public Transform leftSpawnPosition;
    public Transform rightSpawnPosition;
    public AudioClip projectileAudioSFX;
    public int attackTime;

    private int attackTimer;
    private bool playerDetected;

    // Start is called before the first frame update
    void Start()
    {
        attackTimer = 0;
        playerDetected = false;
    }

    // Update is called once per frame
    void Update()
    {
        if(playerDetected)
        {
            // The timer counts frames, not seconds, so the fire rate follows the frame rate; an
            // attackTime of 120 fires every 2 s at 60 fps.
            attackTimer++;

            if(attackTimer == attackTime)
            {
                // Left facing spawns at the left point with flipDirection true; the second check
                // covers the opposite case, so exactly one branch runs per shot.
                if (enemy.GetComponent<SpriteRenderer>().flipX)
                {
                    enemy.GetComponent<Animator>().Play("Attack"); 
                    ProjectileController tempProjectile = Instantiate(projectile, leftSpawnPosition.transform.position, Quaternion.identity);
                    AudioSource.PlayClipAtPoint(projectileAudioSFX, tempProjectile.transform.position);
                    tempProjectile.flipDirection = true;
                    // The projectile copies the enemy's damage value at the moment it is fired.
                    tempProjectile.damage = enemy.GetComponent<EnemyController>().damage;
                }

                if(!enemy.GetComponent<SpriteRenderer>().flipX)
                {
                    enemy.GetComponent<Animator>().Play("Attack");
                    ProjectileController tempProjectile = Instantiate(projectile, rightSpawnPosition.transform.position, Quaternion.identity);
                    AudioSource.PlayClipAtPoint(projectileAudioSFX, tempProjectile.transform.position);
                    tempProjectile.flipDirection = false;
                    tempProjectile.damage = enemy.GetComponent<EnemyController>().damage;
                }

                attackTimer = 0;
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            playerDetected = true;
            enemy.GetComponent<EnemyController>().staticAttack = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            playerDetected = false;
            enemy.GetComponent<EnemyController>().staticAttack = false;
            // Resetting the timer here makes each new entry wait a full attackTime before the
            // first shot.
            attackTimer = 0;
        }
    }
}
