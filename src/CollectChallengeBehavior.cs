using UnityEngine;

/// <summary>
/// StateMachine behavior for collecting a challenge when an animation is completed
/// </summary>
public class CollectChallengeBehavior : StateMachineBehaviour
{
    // Collects challenge when state is entered
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        CompletedChallenge completedChallenge = animator.GetComponent<CompletedChallenge>();

        // A CompletedChallenge on this object handles the collect itself, and the global path
        // below is skipped.
        if (completedChallenge != null)
        {
            completedChallenge.CollectAnimationCompleted();
            return;
        }

        // Requires at least one active challenge; only the first is collected.
        var challenge = ChallengeManager.ActiveChallenges[0];
        ChallengeManager.Collect(challenge);
    }
}
