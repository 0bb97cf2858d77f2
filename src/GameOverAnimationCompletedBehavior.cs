using UnityEngine;

/// <summary>
/// StateMachineBehavior which calls Complete in its parent's GameOverAnimation component when the state is entered
/// </summary>
public class GameOverAnimationCompletedBehavior : StateMachineBehaviour
{
    // Completes animation in parent when state is entered
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // The GameOverAnimation may sit on this object or on any ancestor.
        animator.GetComponentInParent<GameOverAnimation>().Complete();
    }
}
