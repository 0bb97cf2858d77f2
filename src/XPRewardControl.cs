/*
 * Assigning a reward shows exactly one bonus label for its amount: 2, 4 and 12 map to labels 0, 1
 * and 2, matching the three XP offers. Any other amount logs an error and leaves the labels
 * unchanged. MakeLabelActive hides every other label, so bonusLabels needs at least three entries.
 */
using UnityEngine;

public class XPRewardControl : MonoBehaviour
{
    public RectTransform[] bonusLabels;

    XPBonusReward _reward;
    public XPBonusReward reward
    {
        set
        {
            _reward = value;
            UpdateReward();
        }
    }

    void UpdateReward()
    {
        switch (_reward.amount)
        {
        case 2:
            MakeLabelActive(0);
            break;
        case 4:
            MakeLabelActive(1);
            break;
        case 12:
            MakeLabelActive(2);
            break;
        default:
            Debug.LogError("Unsupported reward amount: " + _reward.amount);
            break;
        }
    }

    void MakeLabelActive(int index)
    {
        for (int i = 0; i < bonusLabels.Length; i++)
        {
            bonusLabels[i].gameObject.SetActive(i == index);
        }
    }
}
