using UnityEngine;

/// <summary>
/// StateMachine behavior to play a sound when the state is entered
/// </summary>
public class PlaySoundOnEnter : StateMachineBehaviour
{
    public string soundName;

    // Plays sound specified by name when state is entered
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // soundName is set on the state in the Animator and passed through as is.
        SoundManager.PlaySound(soundName);
    }
}
