using UnityEngine;

/// <summary>
/// StateMachine behavior which disables its animator and loads the main menu when the state is entered
/// </summary>
public class ExitChallengeMigratoinScene : StateMachineBehaviour
{
    // Disables the animator and loads main menu when state is entered
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Stops further state callbacks on this animator before the main menu is shown.
        animator.enabled = false;
        AppController.ShowMainMenu();
    }
}
