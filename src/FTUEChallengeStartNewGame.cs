using UnityEngine;

/// <summary>
/// StateMachine behavior to call StartNewGame in FTUEChallengeCanvas when FTUE animation is completed
/// </summary>
public class FTUEChallengeStartNewGame : StateMachineBehaviour
{
    /// <summary>
    /// Runs when the animator leaves this state, not when it enters.
    /// </summary>
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponentInParent<FTUEChallengeCanvas>().StartNewGame();
    }
}
