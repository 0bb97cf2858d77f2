using UnityEngine;

public class StartGoldenHandDealAnimationBehavior : StateMachineBehaviour {

    /// <summary>
    /// Animation state machine behavior that calls StartDeal() function when triggered
    /// </summary>
    /// <param name="animator">Animator.</param>
    /// <param name="stateInfo">State info.</param>
    /// <param name="layerIndex">Layer index.</param>
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        // Uses GetComponent, so the GoldenHandPurchaseSuccessDialog must be on the animator's own
        // object.
        animator.GetComponent<GoldenHandPurchaseSuccessDialog>().StartDeal();
    }
}
