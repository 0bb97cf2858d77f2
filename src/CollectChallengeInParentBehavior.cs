using UnityEngine;

/// <summary>
/// StateMachine behavior which calls the parent CompletedChallenge component and calls CollectChallenge when an animation is complete
/// </summary>
public class CollectChallengeInParentBehavior : StateMachineBehaviour
{
    // Calls CollectChallenge when state is entered using the parent component
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // GetComponentInParent checks this object first, then its ancestors; one of them must hold
        // a CompletedChallenge.
        animator.GetComponentInParent<CompletedChallenge>().CollectChallenge();
    }
}
