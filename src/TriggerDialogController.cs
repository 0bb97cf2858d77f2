/*
 * Sets the configured trigger on the animator when DialogDismissed is called, and does nothing if
 * either value is unset.
 */
using UnityEngine;

public class TriggerDialogController: MonoBehaviour
{
    public Animator animator;
    public string triggerName;

    public void DialogDismissed()
    {
        if (animator != null && triggerName != null)
        {
            animator.SetTrigger(triggerName);
        }
    }
}
