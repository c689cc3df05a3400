/*
 * A player attack that follows its character, mirrors itself with flipDirection and removes itself
 * once its Animator reaches the Off state; each Enemy-tagged object it touches loses damage HP.
 */
using UnityEngine;

public class WeaponController : MonoBehaviour
{
    public bool flipDirection;
    public Transform character;
    public int damage;

    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        // The Vector2 conversion sets z to 0.
        transform.position = new Vector2(character.position.x, character.position.y);

        if (flipDirection)
        {
            transform.localScale = new Vector2(-1, transform.localScale.y);
        }
        if (!flipDirection)
        {
            transform.localScale = new Vector2(1, transform.localScale.y);
        }

        // Checked every frame after the move, so the weapon follows its character until the frame
        // its state reads Off.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("Off"))
        {
            Destroy(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Enemy"))
        {
            collision.gameObject.GetComponent<EnemyController>().UpdateHP(-damage);
        }
    }
}
