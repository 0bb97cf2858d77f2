/*
 * Leaving this animator state starts the bonus XP charge on the GameOverTally of the same object.
 */
using UnityEngine;

public class GameOverTallyRewardBonusBehavior : StateMachineBehaviour
{
  override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    var me = animator.GetComponent<GameOverTally>();
    me.StartBonusPointCharge();
  }
}
