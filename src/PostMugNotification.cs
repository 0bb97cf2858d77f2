/*
 * Shows the result of a mug move. After the base Show, it picks an animator trigger from who
 * mugged and whether they overcounted, undercounted or counted correctly, then fills the matching
 * labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Cribbage;

public class PostMugNotification : PersistantNotificationController
{
	public Text[] pointLabels;
	public Text[] undercountLabels;
	public Text overcountLabel;
	public Text[] successLabels;

	public void Show(MugMove mugMove, System.Action handler)
	{
		Show(handler);

		string trigName = "Trig-PlayerMug";

		if(mugMove.Player == PlayerIndex.User)
		{
			// For the user, IsOverCount alone also counts as an overcount, shown as "0 pts" when
			// there is no penalty; the opponent branch checks only Penalty.
			if(mugMove.Penalty > 0 || mugMove.IsOverCount)
			{
				//If we were overcounted... 
				if(mugMove.Penalty > 0)
					{ overcountLabel.text = "Overcount! -" + mugMove.Penalty + "pts"; }
				else
					{ overcountLabel.text = "Overcount! 0 pts"; }

				trigName = "Trig-PlayerMugOvercount";
			}
			else if(mugMove.MissedPoints > 0)
			{
				//If we undercounted...
				trigName = "Trig-PlayerMugUndercount";
				// Index 0 of the undercount and success labels is the user's; index 1 is the
				// opponent's.
				undercountLabels[0].text = "You missed " + mugMove.MissedPoints + " pts";
			}
			else
			{
				//If this was a successful count...
				trigName = "Trig-PlayerMug";
			}

			
			if(mugMove.Points > 0)
			{
				successLabels[0].text = string.Format("You mugged {0} pts", mugMove.Points);
			}
			else
			{
				successLabels[0].text = "No points mugged";
			}
		}
		else
		{
			if(mugMove.Penalty > 0)
			{
				//If opponent was overcounted...
				overcountLabel.text = "Overcount! -" + mugMove.Penalty + "pts";
				trigName = "Trig-OpponentMugOvercount";
			}
			else if(mugMove.MissedPoints > 0)
			{
				//If opponent undercounted...
				trigName = "Trig-OpponentMugUndercount";
				undercountLabels[1].text = "Opponent missed " + mugMove.MissedPoints + " pts";
			}
			else
			{
				//If this was a successful count...
				trigName = "Trig-OpponentMug";
			}

			successLabels[1].text = string.Format("Opponent mugged {0} pts", mugMove.Points);
		}

		// Every point label shows the mugged points, e.g. "3".
		foreach(Text t in pointLabels)
			{ t.text = mugMove.Points.ToString(); }

		animator.SetTrigger(trigName);
	}
}
