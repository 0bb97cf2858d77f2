/*
 * Shows the currency balance in the label at Start, refreshes it on each "cmBalanceUpdated"
 * notification, and removes its observer when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CurrencyButton : MonoBehaviour 
{
	public Text currencyLabel;

	// Use this for initialization
	void Start () 
	{
		currencyLabel.text = CurrencyManager.CurrentBalance.ToString();
		NotificationManager.AddObserver("cmBalanceUpdated", (obj)=> 
		                                {
			currencyLabel.text = CurrencyManager.CurrentBalance.ToString();
		});
	}

	void OnDestroy()
	{
		NotificationManager.RemoveObserver(this);
	}
}
