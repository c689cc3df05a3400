/*
 * Kill zone: a Player-tagged object entering the trigger has its HP set to zero, and anything else
 * entering is destroyed.
 */
using UnityEngine;

public class GarbageController : MonoBehaviour
{

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            GameController.instance.SetHPToZero();
        }
        else
        {
            Destroy(collision.gameObject);
        }
        
    }
}
