/*
 * Attaches a short-lived attack effect to an enemy. Each frame the effect snaps to the enemy's
 * position and mirrors itself through localScale. When its animator reaches the "Off" state, it
 * optionally fires a projectile and destroys itself. While it exists, touching the player deals
 * damage through GameController.
 */
using UnityEngine;

public class EnemyWeaponController : MonoBehaviour
{
    public Vector2 velocity;
    public bool flipDirection;
    public bool hasProjectile;
    public ProjectileController projectile;
    public float projectileOffset;
    public Transform enemy;
    public int damage;

    private SpriteRenderer spriteRenderer;
    private Rigidbody2D rigidBody;
    private Animator animator;
    private Transform projectileSpawnPosition;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        rigidBody = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        transform.position = new Vector2(enemy.position.x, enemy.position.y);

        if (flipDirection)
        {
            // Mirroring uses scale, which also flips child objects and colliders.
            transform.localScale = new Vector2(-1, transform.localScale.y);
        }
        if(!flipDirection)
        {
            transform.localScale = new Vector2(1, transform.localScale.y);
        }

        // Checked every frame, so the effect lives until its animation reaches the "Off" state.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Off"))
        {
            if(hasProjectile)
            {
                FireProjectile();
            }

            Destroy(gameObject);
        }
    }

    private void FireProjectile()
    {

        // The projectile's direction comes from this object's SpriteRenderer.flipX, not from
        // flipDirection.
        if (spriteRenderer.flipX == true)
        {
            ProjectileController tempProjectile = Instantiate(projectile, gameObject.transform.position, Quaternion.identity);
            tempProjectile.flipDirection = true;
        }
        else if (spriteRenderer.flipX == false)
        {
            ProjectileController tempProjectile = Instantiate(projectile, gameObject.transform.position, Quaternion.identity);
            tempProjectile.flipDirection = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            // damage is stored as a positive number and passed negated; a damage of 5 sends -5.
            GameController.instance.UpdateHP(-damage);
        }
    }
}
