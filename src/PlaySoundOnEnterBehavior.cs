using UnityEngine;

/// <summary>
/// StateMachineBehavior that plays a specified sound when a state is entered
/// </summary>
public class PlaySoundOnEnterBehavior : StateMachineBehaviour
{
    public string soundName;

    // Plays specified sound name when state is entered
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // A null name skips the call; an empty string still reaches SoundManager.
        if (soundName != null)
        {
            SoundManager.PlaySound(soundName);
        }
    }
}
