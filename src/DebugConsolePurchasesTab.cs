/*
 * Builds, once at start, a text listing of purchased items and then unlocked items, each list
 * under its own heading with entries indented by four spaces and a blank line after, and puts it
 * in the label.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class DebugConsolePurchasesTab : MonoBehaviour
{
    public Text purchaseListLabel;

    void Start()
    {
        StringBuilder output = new StringBuilder();

        if (PurchaseManager.PurchasedItems.Count > 0)
        {
            output.AppendLine("Purchases:");
            for (int i = 0; i < PurchaseManager.PurchasedItems.Count; i++)
            {
                var item = PurchaseManager.PurchasedItems[i];
                output.Append("    ");
                output.AppendLine(item);
            }

            output.AppendLine();
        }


        if (UnlockManager.UnlockedItems.Count > 0)
        {
            output.AppendLine("Unlocked Items:");
            for (int i = 0; i < UnlockManager.UnlockedItems.Count; i++)
            {
                var item = UnlockManager.UnlockedItems[i];
                output.Append("    ");
                output.AppendLine(item);
            }

            output.AppendLine();
        }

        // When both lists are empty the builder is still empty, so a fixed message is shown
        // instead of a blank label.
        if (output.Length == 0)
        {
            output.Append("No purchases or unlocks");
        }

        this.purchaseListLabel.text = output.ToString();
    }
}
