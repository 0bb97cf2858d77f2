using UnityEngine;

/// <summary>
/// StateMachine behavior which calls the dismiss function of a dialog controller when an animation is complete
/// </summary>
public class DialogDismissed : StateMachineBehaviour
{
    // Calls Dialog Dismissed when state is entered
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Searches this object and its ancestors; the nearest DialogController is dismissed.
        var dialogController = animator.GetComponentInParent<DialogController>();
        dialogController.DialogDismissed();
    }
}
