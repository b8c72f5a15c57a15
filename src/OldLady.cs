/*
 * Hides this figure with a one-shot fade sound once the player comes within FadingOutDistance, and
 * lets other code switch its animator between bell ringing and idle.
 */
using UnityEngine;

public class OldLady : MonoBehaviour
{
    public float FadingOutDistance;
    public bool isInIdleState = false;
    private float playerDistance;

    private void Update()
    {
        playerDistance = Vector3.Distance(transform.position, Singleton<GameManager>.Instance.PlayerPosition.position);

        if(playerDistance <= FadingOutDistance && gameObject.activeInHierarchy)
        {
            EventManager.TriggerEvent<string, bool>(EVENT.PLAY_AUDIO, "event:/SFX/Monsters/Ghost Lady/FADING_AWAY", true);
            gameObject.SetActive(false);
        }
    }

    public void SetState(bool isInIdleState)
    {
        Animator animator = gameObject.GetComponent<Animator>();

        if (isInIdleState)
        {
            // RingBell is the inverse of the flag: idle turns ringing off.
            animator.SetBool("RingBell", false);
        }
        else
        {
            animator.SetBool("RingBell", true);
        }
        
    }
}
