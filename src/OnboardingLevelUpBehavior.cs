using UnityEngine;

/// <summary>
/// StateMachine behavior to level up the user when the onboarding animation is complete
/// </summary>
public class OnboardingLevelUpBehavior : StateMachineBehaviour
{
    public float levelUpDelay = 1;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (LeagueManager.ReadyToLevelUp)
        {
            LeagueManager.LevelUp();
            AppController.RunAfterDelay(levelUpDelay, () =>
            {
                // Read after LevelUp so the dialog gets the current league type; the callback
                // ignores success.
                DifficultyUnlockedDialog.Show(LeagueManager.Info.current.type, success =>
                {
                    animator.SetTrigger("Trig-LevelUpFinished");
                });
            });
        }
        else
        {
            // The trigger fires on both paths, so the animator always moves on, with or without a
            // level-up.
            animator.SetTrigger("Trig-LevelUpFinished");
        }
    }
}
