using UnityEngine;

/// <summary>
/// StateMachine behavior to complete a challenge when an animation is complete
/// </summary>
public class InstantCompleteChallengeBehavior : StateMachineBehaviour
{
    // Completes a challenge when the animation is done
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Requires at least one active challenge; only the first one is completed.
        var challenge = ChallengeManager.ActiveChallenges[0];
        challenge.CompleteRecharge(0);
    }
}
