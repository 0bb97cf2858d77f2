using UnityEngine;

/// <summary>
/// StateMachine behavior which calls Dimiss on the parent's presentable object component at end of an animation.
/// Used in presentable animations
/// </summary>
public class DismissCanvasOnExitAnimationBehavior : StateMachineBehaviour
{
    // Dismisses game object when the animation exits
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Called on exit, so the object is dismissed only once the animator leaves this state.
        animator.GetComponentInParent<PresentableGameObject>().Dismiss();
    }
}
