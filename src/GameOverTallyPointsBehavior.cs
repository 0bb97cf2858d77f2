/*
 * When the animator leaves this state, it starts the first XP charge on the GameOverTally of the
 * same object.
 */
using UnityEngine;

public class GameOverTallyPointsBehavior : StateMachineBehaviour
{
  override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
  {
    var me = animator.GetComponent<GameOverTally>();
    me.StartTotalPointCharge();
  }
}
