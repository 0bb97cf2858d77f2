/*
 * On entering the state, passes the configured state string to the GameOverController found on
 * this object or one of its parents.
 */
using UnityEngine;

public class TriggerState : StateMachineBehaviour
{
    public string state;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponentInParent<GameOverController>().UpdateState(state);
    }
}
