using UnityEngine;

/// <summary>
/// StateMachine behavior which calls RemoveAnimationCompleted when the state is entered.
/// The animation object should have a DifficultyButton component
/// </summary>
public class DifficultyRemovedBehavior : StateMachineBehaviour
{
    // Calls RemoveAnimationCompleted when state is entered
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Uses GetComponent, not InParent, so the DifficultyButton must sit on the animator's own
        // object.
        animator.GetComponent<DifficultyButton>().RemoveAnimationCompleted();
    }
}
