/*
 * Forwards on-screen mobile buttons to the player's PlayerController. That controller is found on
 * the assigned player object in Start, so no handler may fire before Start. Most calls only set
 * flags that PlayerController.Update acts on; Jump acts at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class MobileUIController : MonoBehaviour
{
    public GameObject player;
    private PlayerController playerController;

    // Start is called before the first frame update
    void Start()
    {
        playerController = player.GetComponent<PlayerController>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void OnPressMobileButtonLeft()
    {
        playerController.MobileButtonLeftPressed();
    }

    public void OnPressMobileButtonRight()
    {
        playerController.MobileButtonRightPressed();
    }

    /// <summary>
    /// Clears both held directions and zeroes horizontal speed, which ends movement started by Left
    /// or Right.
    /// </summary>
    public void OnPressMobileStop()
    {
        playerController.MobileButtonStop();
    }

    public void OnPressMobileButtonJump()
    {
        playerController.MobileButtonJumpPressed();
    }

    public void OnPressMobileButtonBAttack()
    {
        playerController.MobileButtonBAttackPressed();
    }

    public void OnPressMobileButtonSPAttack1()
    {
        playerController.MobileButtonSPAttack1Pressed();
    }

    public void OnPressMobileButtonSPAttack2()
    {
        playerController.MobileButtonSPAttack2Pressed();
    }
}
