/*
 * Shows a dialog for one reward. Show instantiates the prefab and stores the reward and optional
 * callback, then Start turns on the matching icon. Collect applies the reward and dismisses;
 * Dismiss runs the callback and destroys the canvas. Start reads the reward that Show assigns
 * right after instantiation.
 */
using System;
using UnityEngine;

public class CollectRewardCanvas : PresentableCanvas
{
    public CoinRewardLabel coinRewardLabel;

    [Header("Reward icons")]
    public RectTransform coinReward;
    public RectTransform goldenHandReward;
    public XPRewardControl xpReward;

    Reward reward;   
    Action completionHandler;

    public static void Show(Reward reward, Action handler = null)
    {
        var canvas = LoadPrefab<CollectRewardCanvas>("Prefabs/Dialogs/CollectRewardCanvas");
        canvas.reward = reward;
        canvas.completionHandler = handler;
    }

	private void Start()
	{
        // Only Coins and XPBonus rewards switch icons; any other type leaves the prefab's icons as
        // they are.
        switch(reward.type)
        {
            case Reward.RewardType.Coins:
                LoadCoinReward(reward as CoinReward);
                break;
            case Reward.RewardType.XPBonus:
                LoadXPReward(reward as XPBonusReward);
                break;
        }
	}

    void LoadCoinReward(CoinReward reward)
    {
        coinReward.gameObject.SetActive(true);
		goldenHandReward.gameObject.SetActive(false);
        xpReward.gameObject.SetActive(false);
		coinRewardLabel.amount = reward.amount;
    }

    void LoadXPReward(XPBonusReward reward)
    {
        coinReward.gameObject.SetActive(false);
        goldenHandReward.gameObject.SetActive(false);
        xpReward.gameObject.SetActive(true);
        xpReward.reward = reward;
    }

    public void Collect()
    {
        // Collecting happens before Dismiss, so it takes place before the completion handler is
        // called.
        reward.Collect();
        Dismiss();
    }

    public override void Dismiss()
    {
        if (completionHandler != null)
            completionHandler();

        base.Dismiss();
    }
}
