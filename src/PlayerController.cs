/*
 * Drives the player character. Awake reads the shared GameData to place the player at the last
 * checkpoint and to pick the sprite by sex. Each Update tests for ground, applies horizontal
 * input, reads the jump and attack keys when keyboardMode is on, and then acts on flags set by
 * mobile buttons. Animator State values are negative for M and positive for F: 1 stop, 2 move, 3
 * jump, 4 attack. Attacks spawn WeaponController prefabs aimed by the sprite's flipX; special
 * attacks first pay SP through GameController.
 */
using UnityEngine;

/// <summary>
/// Serializable so its clips can be assigned together as one group in the inspector.
/// </summary>
[System.Serializable] public class PlayerAudio
{
    public AudioClip coinPickup;
    public AudioClip damaged;
    public AudioClip potionPickup;
    public AudioClip w_bAttack;
    public AudioClip w_spAttack;
    public AudioClip treasureChest;
    public AudioClip gameOver;
}

public class PlayerController : MonoBehaviour
{
    public Sprite characterMaleSprite, characterFemaleSprite;
    /// <summary>
    /// Public, but Awake replaces it with DataController's shared instance.
    /// </summary>
    public GameData gameData;

    private Rigidbody2D rigidBody;
    private SpriteRenderer spriteRenderer;

    /// <summary>
    /// Horizontal velocity in units per second, written straight into the rigidbody.
    /// </summary>
    public int speedBoost;
    public float jumpSpeed;
    public bool isGrounded;
    /// <summary>
    /// Set by a ground jump and cleared only by touching a Tiles-tagged object; while it is true,
    /// moving or stopping leaves the jump animation in place.
    /// </summary>
    private bool isJumping;
    /// <summary>
    /// Turned on delayForDoubleJump seconds after a ground jump and spent by the air jump.
    /// </summary>
    private bool canDoubleJump;

    public Transform feet;
    public float feetRadius;
    /// <summary>
    /// Size of the ground-check box centred on feet; OnDrawGizmos draws the same box.
    /// </summary>
    public float boxHeight, boxWidth;
    public LayerMask whatIsGround;

    public Animator animator;

    public float delayForDoubleJump;

    public WeaponController bAttack;
    public WeaponController spAttack1, spAttack2;
    public int spAttack1Cost, spAttack2Cost;

    /// <summary>
    /// Set by mobile buttons and cleared by the attack methods, so one tap gives one attack on the
    /// next Update.
    /// </summary>
    private bool bAttackButtonDownPressed;
    private bool spAttack1ButtonPressed;
    private bool spAttack2ButtonPressed;

    /// <summary>
    /// Held while a direction button is down, until MobileButtonStop clears both.
    /// </summary>
    private bool joystickLeft, joystickRight;

    private void Awake()
    {
        // Read in Awake so the player stands at the last checkpoint before the first frame. A sex
        // other than M or F keeps the scene's sprite.
        gameData = DataController.instance.gameData;

        transform.position = new Vector3(gameData.lastCheckpointPositionX, gameData.lastCheckpointPositionY, transform.position.z);

        if (gameData.sex == "M")
        {
            GetComponent<SpriteRenderer>().sprite = characterMaleSprite;
            // Only the M branch sets an initial animator State here: -1, male stop.
            GetComponent<Animator>().SetInteger("State",-1);
        }
        else if (gameData.sex == "F")
        {
            GetComponent<SpriteRenderer>().sprite = characterFemaleSprite;
            
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Components are cached in Start, which runs after Awake, so Awake calls GetComponent
        // directly.
        rigidBody = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animator = GetComponent<Animator>();

    }

    // Update is called once per frame
    void Update()
    {
        // The player is grounded when any collider on the whatIsGround layers overlaps the box at
        // feet; an angle of 360 degrees is the same as no rotation.
        isGrounded = Physics2D.OverlapBox(new Vector2(feet.position.x, feet.position.y), new Vector2(boxWidth, boxHeight),360, whatIsGround);
        // Keyboard keys give -1, 0 or 1: with speedBoost 5, holding left sets x velocity to -5.
        float move = Input.GetAxisRaw("Horizontal");
        move *= speedBoost;

        if(move!=0)
        {
            MoveHorizontal(move);
        }
        else
        {
            // With no axis input this zeroes x velocity every frame; the joystick flags below run
            // later in the same Update and override it.
            StopMoving();
        }

        // Only the jump and attack buttons depend on keyboardMode; the horizontal axis above is
        // read in every mode.
        if (DataController.instance.keyboardMode == true)
        {
            if (Input.GetButtonDown("Jump"))
            {
                Jump();
            }
        }

        if (DataController.instance.keyboardMode == true)
        {
            if (Input.GetButtonDown("Fire1"))
            {
                Attack();
            }
            if (Input.GetButtonDown("Fire2"))
            {
                SpecialAttack1();
            }
            if (Input.GetButtonDown("Fire3"))
            {
                SpecialAttack2();
            }
        }
        
        // Mobile attack requests; each attack method clears its own flag.
        if(bAttackButtonDownPressed)
        {
            Attack();
        }

        if(spAttack1ButtonPressed)
        {
            SpecialAttack1();
        }

        if (spAttack2ButtonPressed)
        {
            SpecialAttack2();
        }

        if(joystickLeft)
        {
            MoveHorizontal((-speedBoost));
        }

        // If both flags are set, this call runs last, so right wins.
        if(joystickRight)
        {
            MoveHorizontal((speedBoost));
        }


    }

    /// <summary>
    /// Editor-only drawing of the ground-check box, so boxWidth and boxHeight can be matched to the
    /// sprite.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(feet.position, new Vector3(boxWidth, boxHeight, 0));
    }

    private void MoveHorizontal(float playerSpeed)
    {
        // Only x is replaced, so gravity and jump force on y carry on.
        rigidBody.velocity = new Vector2(playerSpeed, rigidBody.velocity.y);

        // A zero speed keeps the current facing; the attacks later read flipX to aim.
        if (playerSpeed < 0)
        {
            spriteRenderer.flipX = true;
        }

        else if (playerSpeed > 0)
        {
            spriteRenderer.flipX = false;
            
        }

        // Skipped mid-jump so the jump state is not replaced by the move state.
        if(isJumping == false)
        {
            if (gameData.sex == "M")
            {
                animator.SetInteger("State", -2);
            }
            else if (gameData.sex == "F")
            {
                animator.SetInteger("State", 2);
            }
            
        }
    }

    private void StopMoving()
    {
        rigidBody.velocity = new Vector2(0, rigidBody.velocity.y);

        if (isJumping == false)
        {
            if (gameData.sex == "M")
            {
                animator.SetInteger("State", -1);
            }
            else if (gameData.sex == "F")
            {
                animator.SetInteger("State", 1);
            }

        }
    }

    private void Jump()
    {
        if(isGrounded == true)
        {
            isJumping = true;
            rigidBody.AddForce(new Vector2(0, jumpSpeed));

            if (gameData.sex == "M")
            {
                animator.SetInteger("State", -3);
            }
            else if (gameData.sex == "F")
            {
                animator.SetInteger("State", 3);
            }

            // Invoke finds the method by its name, so renaming EnableDoubleJump means changing
            // this string too.
            Invoke("EnableDoubleJump",delayForDoubleJump );
        }

        // Air jump: the grounded branch above needs the opposite isGrounded, so one call does at
        // most one jump.
        if(canDoubleJump ==true && isGrounded == false)
        {
            // Zeroing velocity first makes the second jump's height independent of how fast the
            // player was falling or rising.
            rigidBody.velocity=Vector2.zero;
            rigidBody.AddForce(new Vector2(0, jumpSpeed));


            if (gameData.sex == "M")
            {
                animator.SetInteger("State", -3);
            }
            else if (gameData.sex == "F")
            {
                animator.SetInteger("State", 3);
            }
            canDoubleJump = false;
        }

    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        // Only Tiles-tagged contacts end the jump; landing on other colliders keeps isJumping
        // true.
        if(collision.gameObject.CompareTag("Tiles"))
        {
            isJumping = false;
            
        }
    }

    private void EnableDoubleJump()
    {
        canDoubleJump = true;
    }


    /// <summary>
    /// The basic attack costs nothing. It sets the attack state, plays the sound and spawns bAttack
    /// at the player, aimed by flipX and given the launching transform. The two blocks exclude each
    /// other because flipX does not change between the checks. The method ends by clearing the
    /// mobile flag.
    /// </summary>
    private void Attack()
    {
        if (spriteRenderer.flipX == true)
        {
            // warrior sprite for bAttack
            if (gameData.sex == "M")
            {
                animator.SetInteger("State", -4);
            }
            else if (gameData.sex == "F")
            {
                animator.SetInteger("State", 4);
            }

            AudioController.instance.PlayerWarriorBAttackSFX(gameObject.transform.position);

            WeaponController bAttackInstance = Instantiate(bAttack, gameObject.transform.position, Quaternion.identity);
            bAttackInstance.flipDirection = true;
            bAttackInstance.character = gameObject.transform;

        }

        if (spriteRenderer.flipX == false) 
        {
            // warrior sprite for bAttack
            if (gameData.sex == "M")
            {
                animator.SetInteger("State", -4);
            }
            else if (gameData.sex == "F")
            {
                animator.SetInteger("State", 4);
            }

            AudioController.instance.PlayerWarriorBAttackSFX(gameObject.transform.position);

            WeaponController bAttackInstance = Instantiate(bAttack, gameObject.transform.position, Quaternion.identity);
            bAttackInstance.flipDirection = false;
            bAttackInstance.character = gameObject.transform;
        }
        
        // mobile button
        bAttackButtonDownPressed = false;

    }

    private void SpecialAttack1()
    {
        // Fires when SP covers the cost, including an exact match: sp 10 with cost 4 leaves 6 and
        // fires. With sp 3 the result would be -1, so nothing happens except clearing the flag.
        if(GameController.instance.gameData.sp - spAttack1Cost >=0)
        {
            // SP is deducted through GameController before anything is spawned.
            GameController.instance.UpdateSP(-spAttack1Cost);
            if (spriteRenderer.flipX == true)
            {
                // warrior sprite for sp1
                if (gameData.sex == "M")
                {
                    animator.SetInteger("State", -4);
                }
                else if (gameData.sex == "F")
                {
                    animator.SetInteger("State", 4);
                }

                AudioController.instance.PlayerWarriorSpAttack1SFX(gameObject.transform.position);

                WeaponController sp1AttackInstance = Instantiate(spAttack1, gameObject.transform.position, Quaternion.identity);
                sp1AttackInstance.flipDirection = true;
                sp1AttackInstance.character = gameObject.transform;
            }

            if (spriteRenderer.flipX == false)
            {

                // warrior sprite for sp1
                if (gameData.sex == "M")
                {
                    animator.SetInteger("State", -4);
                }
                else if (gameData.sex == "F")
                {
                    animator.SetInteger("State", 4);
                }

                AudioController.instance.PlayerWarriorSpAttack1SFX(gameObject.transform.position);

                WeaponController sp1AttackInstance = Instantiate(spAttack1, gameObject.transform.position, Quaternion.identity);
                sp1AttackInstance.flipDirection = false;
                sp1AttackInstance.character = gameObject.transform;
            }
        }

        // mobile button
        spAttack1ButtonPressed = false;
        
    }

    /// <summary>
    /// Same flow as SpecialAttack1, using the spAttack2 prefab and its cost.
    /// </summary>
    private void SpecialAttack2()
    {
        if (GameController.instance.gameData.sp - spAttack2Cost >= 0)
        {
            GameController.instance.UpdateSP(-spAttack2Cost);

            if (spriteRenderer.flipX == true)
            {
                // warrior sprite for sp2
                if (gameData.sex == "M")
                {
                    animator.SetInteger("State", -4);
                }
                else if (gameData.sex == "F")
                {
                    animator.SetInteger("State", 4);
                }

                AudioController.instance.PlayerWarriorSpAttack1SFX(gameObject.transform.position);

                WeaponController sp2AttackInstance = Instantiate(spAttack2, gameObject.transform.position, Quaternion.identity);
                sp2AttackInstance.flipDirection = true;
                sp2AttackInstance.character = gameObject.transform;
            }

            if (spriteRenderer.flipX == false)
            {
                // warrior sprite for sp2
                if (gameData.sex == "M")
                {
                    animator.SetInteger("State", -4);
                }
                else if (gameData.sex == "F")
                {
                    animator.SetInteger("State", 4);
                }
                AudioController.instance.PlayerWarriorSpAttack1SFX(gameObject.transform.position);

                WeaponController sp2AttackInstance = Instantiate(spAttack2, gameObject.transform.position, Quaternion.identity);
                sp2AttackInstance.flipDirection = false;
                sp2AttackInstance.character = gameObject.transform;
            }
        }

        // mobile button
        spAttack2ButtonPressed = false;

    }


    /// <summary>
    /// Mobile handlers only set flags; Update performs the action on its next run.
    /// </summary>
    public void MobileButtonBAttackPressed()
    {
        bAttackButtonDownPressed = true;
    }

    public void MobileButtonSPAttack1Pressed()
    {
        spAttack1ButtonPressed = true;
    }

    public void MobileButtonSPAttack2Pressed()
    {
        spAttack2ButtonPressed = true;
    }

    public void MobileButtonLeftPressed()
    {
        joystickLeft = true;
    }

    public void MobileButtonRightPressed()
    {
        joystickRight = true;
    }

    /// <summary>
    /// Jumps at once rather than through a flag, with the same ground and double-jump rules as the
    /// keyboard.
    /// </summary>
    public void MobileButtonJumpPressed()
    {
        Jump();
    }

    /// <summary>
    /// Clearing both flags stops the Update calls to MoveHorizontal; StopMoving then zeroes x
    /// velocity right away.
    /// </summary>
    public void MobileButtonStop()
    {
        joystickLeft = false;
        joystickRight = false;
        StopMoving();
    }


}
