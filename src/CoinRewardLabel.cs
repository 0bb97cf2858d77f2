/*
 * Shows a coin amount as plain digits through a write-only setter.
 */
using UnityEngine;
using UnityEngine.UI;

public class CoinRewardLabel : MonoBehaviour
{
	public Text coinLabel;

	public long amount
	{
		set
		{
			coinLabel.text = value.ToString();
		}
	}
}
