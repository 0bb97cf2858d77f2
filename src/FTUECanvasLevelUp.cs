using UnityEngine;

/// <summary>
/// StateMachine behavior to call CollectChallenge in FTUEChallengeCanvas when FTUE animation is completed
/// </summary>
public class FTUECanvasLevelUp : StateMachineBehaviour
{
    // Collects challenge when state is entered
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Needs an FTUEChallengeCanvas on this object or an ancestor.
        animator.GetComponentInParent<FTUEChallengeCanvas>().CollectChallenge();
    }
}
