/*
 * Flies a shot along x at a fixed speed; on touching an object tagged Player it takes damage from
 * the player's HP and destroys itself.
 */
using UnityEngine;

public class ProjectileController : MonoBehaviour
{
    public float speed;
    public bool flipDirection;
    public int damage;

    void Start()
    {
        if (flipDirection)
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(-speed, 0);
        }
        else
        {
            GetComponent<Rigidbody2D>().velocity = new Vector2(speed, 0);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            GameController.instance.UpdateHP(-damage);
            // Other triggers, such as ground or enemies, do not stop the shot.
            Destroy(gameObject);
        }
    }
}
