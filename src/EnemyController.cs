/*
 * Drives one enemy: it patrols between two bounds, chases or faces the player, attacks, takes
 * damage, dies and drops a reward. Other scripts only set flags: UpdateHP marks die or damaged,
 * PlayerDetected and CanAttack toggle detection and attack, and staticAttack is switched from
 * outside. Update reads these flags once per frame in a fixed priority order. Each timed reaction
 * runs as a coroutine that sets pauseEnemy on entry and clears it when done, which keeps
 * lower-priority behaviour from running meanwhile. On death the enemy reports its score and a kill
 * to GameController before destroying itself.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;
using Vector2 = UnityEngine.Vector2;

public class EnemyController : MonoBehaviour
{
    public int hp;
    public int hpMax;
    public Transform hpBarAnchor;
    public float speed;
    public Transform leftBound;
    public Transform rightBound;
    public float minIdleTime;
    public float maxIdleTime;
    public int deathValue;
    public bool bossSpawn;
    public bool staticAttack;

    /// <summary>
    /// False while a turn coroutine is waiting, so FlipOnEdges starts at most one turn per visit to
    /// a bound.
    /// </summary>
    private bool canTurn;
    private float originalSpeed;
    private Rigidbody2D rigidBody;
    private SpriteRenderer spriteRenderer;
    private Animator animator;
    private bool damaged;
    /// <summary>
    /// die is a one-frame request from UpdateHP; dead latches once Update acts on it, after which
    /// Update ignores every other flag.
    /// </summary>
    private bool die;
    private bool dead;
    public GameObject spawnHPPotion;
    public GameObject spawnSPPotion;
    public GameObject spawnCoin;

    //Runner Enemy
    public float runSpeed;
    public Transform player;
    private bool playerDetected;

    //Attacker Enemy
    private bool canAttack;
    private bool pauseEnemy;
    public int damage;
    public GameObject attackCollisionBox;

    // Start is called before the first frame update
    void Start()
    {
        rigidBody = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();

        hp = hpMax;
        SetStartingDirection();

        canTurn = true;
        damaged = false;
        dead = false;
        attackCollisionBox.SetActive(false);
        pauseEnemy = false;
    }

    // Update is called once per frame
    void Update()
    {
        UpdateHPBar();

        if (!dead)
        {
            // The chain is a priority order: death, then damage, then attack, then boss or chase
            // movement, then standing guard, then patrol. Death and damage start even while
            // pauseEnemy is set, since only the later branches check it.
            if (die)
            {
                dead = true;
                die = false;
                pauseEnemy = true;
                StartCoroutine("Die");
            }
            else if (damaged)
            {
                damaged = false;
                pauseEnemy = true;
                StartCoroutine("Damaged");
            }
            else if (canAttack && !pauseEnemy)
            {
                canAttack = false;
                pauseEnemy = true;
                StartCoroutine("AttackPlayer");
            }
            else if (bossSpawn && !pauseEnemy)
            {
                ActivateEnemy();
            }
            else if (playerDetected && !pauseEnemy)
            {
                ActivateEnemy();
            }
            else if (staticAttack && !pauseEnemy)
            {
                // Standing guard stops sideways motion but keeps vertical velocity so gravity
                // still applies, and the enemy turns to face the player; an equal x leaves the
                // facing unchanged.
                rigidBody.velocity = new Vector2(0, rigidBody.velocity.y);
                animator.SetInteger("State", 0);

                if (player.position.x - transform.position.x > 0)
                {
                    spriteRenderer.flipX = false;
                }
                else if (player.position.x - transform.position.x < 0)
                {
                    spriteRenderer.flipX = true;
                }
            }
            else if (!bossSpawn && !pauseEnemy)
            {
                Move();
                FlipOnEdges();
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawLine(leftBound.position, rightBound.position);
    }

    private void SetStartingDirection()
    {
        // Facing follows the sign of speed; a speed of zero keeps the sprite's current flip.
        if (speed > 0)
        {
            spriteRenderer.flipX = false;
        }
        else if (speed < 0)
        {
            spriteRenderer.flipX = true;
        }

        animator.SetInteger("State", 1);
    }

    private void Move()
    {
        // Only x is replaced, so vertical velocity from physics is kept.
        Vector2 velocity = rigidBody.velocity;
        velocity.x = speed;
        rigidBody.velocity = velocity;
    }

    private void FlipOnEdges()
    {
        if (!spriteRenderer.flipX)
        {
            if (transform.position.x >= rightBound.position.x)
            {
                if (canTurn)
                {
                    canTurn = false;
                    // Speed is stored and zeroed so Move holds the enemy still at the bound until
                    // the coroutine restores it.
                    originalSpeed = speed;
                    speed = 0;
                    StartCoroutine("TurnLeft", originalSpeed);
                }
            }
        }
        else if (spriteRenderer.flipX)
        {
            if (transform.position.x <= leftBound.position.x)
            {
                if (canTurn)
                {
                    canTurn = false;
                    originalSpeed = speed;
                    speed = 0;
                    StartCoroutine("TurnRight", originalSpeed);
                }
            }
        }
    }

    IEnumerator TurnLeft(float originalSpeed)
    {
        animator.SetInteger("State", 0);
        yield return new WaitForSeconds(Random.Range(minIdleTime, maxIdleTime));
        animator.SetInteger("State", 1);
        spriteRenderer.flipX = true;
        // Negating reverses travel: a speed of 2 saved at the right bound comes back as -2, moving
        // left.
        speed = -originalSpeed;
        canTurn = true;
    }

    IEnumerator TurnRight(float originalSpeed)
    {
        animator.SetInteger("State", 0);
        yield return new WaitForSeconds(Random.Range(minIdleTime, maxIdleTime));
        animator.SetInteger("State", 1);
        spriteRenderer.flipX = false;
        speed = -originalSpeed;
        canTurn = true;
    }

    IEnumerator Damaged()
    {
        rigidBody.velocity = new Vector2(0, rigidBody.velocity.y);
        animator.Play("Hit");
        AudioController.instance.DamagedSFX(gameObject.transform.position);
        // pauseEnemy stays set for these 2 s, so the enemy neither moves nor attacks while the hit
        // animation plays.
        yield return new WaitForSeconds(2f);
        animator.SetInteger("State", 1);
        pauseEnemy = false;
    }

    IEnumerator Die()
    {
        rigidBody.velocity = new Vector2(0, rigidBody.velocity.y);
        animator.Play("Die");
        AudioController.instance.DamagedSFX(gameObject.transform.position);
        yield return new WaitForSeconds(2f);

        // With integer arguments Random.Range excludes the upper bound, so the roll is 1 to 99. A
        // roll of 76–99 (24 values) drops an HP potion, 51–75 an SP potion, 26–50 a coin, and 1–25
        // nothing.
        float spawnOptions = Random.Range(1, 100);

        if (spawnOptions > 75)
        {
            Instantiate(spawnHPPotion, gameObject.transform.position, Quaternion.identity);
        }
        else if (spawnOptions > 50)
        {
            Instantiate(spawnSPPotion, gameObject.transform.position, Quaternion.identity);
        }
        else if(spawnOptions > 25)
        {
            Instantiate(spawnCoin, gameObject.transform.position, Quaternion.identity);
        }

        GameController.instance.UpdateScore(deathValue);
        // The kill is counted in the chapterData entry of GameController's gameData, indexed by
        // GameController's chapterNumber.
        GameController.instance.gameData.chapterData[GameController.instance.chapterNumber].numberOfKills++;

        Destroy(gameObject);
    }

    IEnumerator AttackPlayer()
    {
        rigidBody.velocity = new Vector2(0, rigidBody.velocity.y);

        // The hit box stays active for the whole 2 s attack; canAttack was cleared in Update, so
        // another attack starts only after CanAttack is called again.
        attackCollisionBox.SetActive(true);
        animator.Play("Attack");
        yield return new WaitForSeconds(2f);
        attackCollisionBox.SetActive(false);

        pauseEnemy = false;
        animator.SetInteger("State", 1);
    }

    public void UpdateHP(int value)
    {
        // Only negative values change hp; a positive value leaves it unchanged, and only the clamp
        // below applies. Example: hp 10 and value -12 give -2, which is clamped to 0 and sets die.
        if (value < 0)
        {
            hp += value;

            if (hp <= 0)
            {
                hp = 0;
                die = true;
            }
            else
            {
                damaged = true;
            }
        }

        Debug.Log("value" + hp);

        if (hp > hpMax)
        {
            hp = hpMax;
        }
    }

    public void PlayerDetected()
    {
        playerDetected = true;
    }

    public void PlayerDetectedFalse()
    {
        playerDetected = false;
    }

    public void CanAttack()
    {
        canAttack = true;
    }

    public void CannotAttack()
    {
        canAttack = false;
    }

    private void ActivateEnemy()
    {
        animator.SetInteger("State", 2);
        // Moves the transform directly toward the player's x at the enemy's own y, by at most
        // runSpeed × deltaTime per frame, so the step does not depend on frame rate and never
        // overshoots.
        transform.position = Vector2.MoveTowards(transform.position, new Vector2(player.position.x, transform.position.y), runSpeed * Time.deltaTime);

        if (player.position.x - transform.position.x > 0)
        {
            spriteRenderer.flipX = false;
        }
        else if (player.position.x - transform.position.x < 0)
        {
            spriteRenderer.flipX = true;
        }
    }

    private void UpdateHPBar()
    {
        // The cast to float keeps the ratio from being truncated: hp 15 of 30 scales the bar to
        // 0.5.
        float percentageHP = (float)hp / hpMax;
        hpBarAnchor.localScale = new UnityEngine.Vector2(1 * percentageHP, 1);
    }
}
