using UnityEngine;

/// <summary>
/// StateMachine behavior which tells its parent GoldenHandTutorialDialog.cs that the first animation cliped played completley
/// </summary>
public class GoldenHandTutorialLoop : StateMachineBehaviour
{
    private bool hasLooped = false;
    /// <summary>
    /// -1 marks that no time has been sampled yet.
    /// </summary>
    private float lastTime = -1;

    // Checks if the animation has played completley in its parent' GoldenHandTutorialDialog and calls HasLooped once
    public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // hasLooped limits HasLooped to one call per behaviour instance. lastTime keeps the first
        // sample, so the call comes once the state has played one whole clip length past it.
        if (!hasLooped)
        {
            if (lastTime == -1)
            {
                lastTime = stateInfo.normalizedTime;
            }
            else if (lastTime + 1 <= stateInfo.normalizedTime)
            {
                hasLooped = true;
                animator.GetComponentInParent<GoldenHandTutorialDialog>().HasLooped();
            }
        }
    }
}
