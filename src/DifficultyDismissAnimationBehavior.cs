using UnityEngine;

/// <summary>
/// StateMachine behavior which calls DialogDismissed when the dialog dismiss animation is complete.
/// The animation object's parent should have a DialogController component
/// </summary>
public class DifficultyDismissAnimationBehavior : StateMachineBehaviour
{
    // Calls DialogDismissed when state is exited
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Runs on exit rather than enter, so the call waits until the animator leaves this state.
        animator.GetComponentInParent<DialogController>().DialogDismissed();
    }
}
