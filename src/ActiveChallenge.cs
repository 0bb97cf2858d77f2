/*
 * Tracks one player challenge through the Locked, Charging, Available and Started states, and
 * announces each change with a ChallengeUpdated notification. Only the id, state, ready time, game
 * count and flags are serialized; the Challenge definition is looked up by id on first use.
 * Subclasses built by CreateChallenge from the definition's type string supply progress and
 * LoadNotifications. LoadNotifications runs whenever the challenge enters Started or is reloaded
 * in that state. A running countdown finishes on its own only through regular Update calls.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;


using Cribbage;


[JsonObject(MemberSerialization.OptIn)]
public abstract class ActiveChallenge
{
	[JsonProperty]
	public string challengeId;

	[JsonProperty]
	public ChallengeState state;

	[JsonProperty]
	public System.DateTime availableTimeStamp;

	[JsonProperty]
	public int gameCount;

	[JsonProperty]
	public List<string> flags;

	private Challenge m_challenge;

	[JsonConstructor]
	protected ActiveChallenge() {}

	protected ActiveChallenge(Challenge challenge) : this()
	{
		// Assigned before anything else because isAutoStart, read next, resolves challenge through
		// this id.
		this.challengeId = challenge.id;

		if (this.isAutoStart)
			SetState(ChallengeState.Started);
		else if (challenge.chargeTime > 0)
			StartCharging();
		else
		{
			this.availableTimeStamp = System.DateTime.MinValue;
			SetState(ChallengeState.Available);
		}

		if (this.state == ChallengeState.Started) LoadNotifications();
	}

	public Challenge challenge
	{
		get
		{
			// Cached on first access; a null lookup result is not cached, so the lookup repeats on
			// the next read.
			if (m_challenge == null)
				m_challenge = ChallengeManager.GetChallenge(challengeId);

			return m_challenge;
		}
	}

	private void SetState(ChallengeState newState)
	{
		if (state != newState)
		{
			Debug.Log("" + state + "->" + newState);
			state = newState;
		}
	}

	protected void SendUpdatedNotification()
	{
		NotificationManager.PostNotification(this, "ChallengeUpdated", this);
	}

	protected void OnGameNotification(GameNotificationMove notification)
	{
		// A challenge whose gameMode is None counts games of every mode; otherwise only
		// notifications from boards of the same mode pass.
		if (challenge.gameMode != GameMode.None && challenge.gameMode != notification.gameBoard.Configuration.GameMode) return;

		// Every notification whose board is already over increments gameCount.
		if (notification.gameBoard.IsGameOver) gameCount++;
	}

	abstract public void Complete();
	protected abstract void LoadNotifications();

	public abstract float progress { get; }
	public abstract string progressString { get; }

	bool isAutoStart { get { return challenge.chargeTime == 0; } }

	protected string target
	{
		get { string value = null; challenge.parameters.TryGetValue("target", out value); return value; }
	}

	protected string scoreAction
	{
		get { string value = null; challenge.parameters.TryGetValue("scoreAction", out value); return value; }
	}

	protected int count
	{
		get 
		{ 
			// Unlike the optional string parameters, n is read with the indexer and int.Parse, so
			// a non-numeric value throws instead of yielding null.
			string value = challenge.parameters["n"];
			return int.Parse(value);
		}
	}

	protected string scope
	{
		get { string value = null; challenge.parameters.TryGetValue("scope", out value); return value; }
	}

	protected string type
	{
		get { string value = null; challenge.parameters.TryGetValue("type", out value); return value; }
	}

	public void SetFlag(string flagId)
	{
		if (flags == null) flags = new List<string>();

		// Duplicates are ignored, and listeners are notified only when a new flag is added.
		if (!flags.Contains(flagId))
		{
			flags.Add(flagId);
			SendUpdatedNotification();
		}
	}

	public bool IsFlagSet(string flagId)	
	{
		if (flags == null) return false;
		return flags.Contains(flagId);
	}

	public void StartCharging()
	{
		// Only a Locked challenge starts charging; the ready time is DefaultChallengeRechargeTime
		// seconds from now (28800, eight hours), not the definition's chargeTime.
		if (state == ChallengeState.Locked)
		{
			availableTimeStamp = System.DateTime.UtcNow.AddSeconds(AppController.DefaultChallengeRechargeTime);
			SetState(ChallengeState.Charging);
			SendUpdatedNotification();
		}
	}

	public void AccelerateChargeTime(int secondsToRemove)
	{
		if (state == ChallengeState.Charging)
		{
			var timeLeft = this.availableTimeStamp - System.DateTime.UtcNow;
			// Removing more than remains finishes through CompleteRecharge(0), logged as free;
			// otherwise, with 3600 s left and 600 removed, the ready time becomes 3000 s from now.
			if (secondsToRemove > timeLeft.TotalSeconds)
			{
				Debug.LogError("Removing too much time");
				CompleteRecharge(0);
			}
			else
			{
				var newTimeLeft = timeLeft - new System.TimeSpan(0, 0, secondsToRemove);
				availableTimeStamp = System.DateTime.UtcNow + newTimeLeft;
				SendUpdatedNotification();
			}
		}
	}

	public void CompleteRecharge(int cost)
	{
		if (state == ChallengeState.Charging)
		{
			// Read before Start leaves the Charging state, after which the time left reads zero.
			var timeSkipped = chargeTimeRemaining;
			AnalyticsManager.Log_Tutorial_InstantComplete();
			SetState(ChallengeState.Available);
		
			Start();

			// The cost is not applied here; it only chooses between a free log and a coins log
			// with the skipped time plus a ChallengePurchased notification.
			if (cost == 0)
			{
				AnalyticsManager.Log_Challenges_Recharge_Complete("free");
			}
			else
			{
				AnalyticsManager.Log_Challenges_Recharge_Complete("coins", timeSkipped);
				NotificationManager.PostNotification(this, "ChallengePurchased");
			}

			SendUpdatedNotification();
		}
	}

	public System.TimeSpan chargeTimeRemaining
	{
		get
		{
			var result = System.TimeSpan.Zero;
			if (state == ChallengeState.Charging)
			{
				// With the countdown disabled the full chargeTime is reported and Update never
				// completes the charge, so only CompleteRecharge or Start moves it on.
				if (challenge.countDownDisabled) 
				{
					result = new System.TimeSpan(0, 0, challenge.chargeTime);
				}
				else 
				{
					var timeLeft = availableTimeStamp.Subtract(System.DateTime.UtcNow);
					if (timeLeft.TotalSeconds > 0) result = timeLeft;
				}
			}
			return result;
		}
	}

	public float chargeTimeRemainingPercent
	{
		get
		{
			float percentComplete = 0;
			if (state == ChallengeState.Charging)
			{
				// Fraction still remaining, not elapsed: 7200 s left of a 28800 s chargeTime gives
				// 0.25.
				percentComplete = (float)chargeTimeRemaining.TotalSeconds / challenge.chargeTime;
			}
			return percentComplete;
		}
	}

	public Perk Perk
	{
		get
		{
			foreach(var active in PerkManager.ActivePerks)
			{
				Perk perk = active.Perk;
				if( perk.type == PerkType.InstantCompleteDiscount)
				{
					return perk;
				}
			}
			return null;
		}
	}

	public int costToComplete
	{
		get
		{
			//This Perk makes it so that in the last 30 min, the user can earn challenges for free
			if (PerkManager.ActivePerkWithId("perk.timersUnder30Free") != null)
			{
				// Free under 30 minutes, so 29.5 minutes left costs nothing.
				if (chargeTimeRemaining.TotalMinutes < 30)
				{
					return 0;
				}
			}

			// With a Discount of 0.25, an original cost of 50 becomes 37.5 and is rounded up to
			// 38.
			Perk discount = this.Perk;
			if ( discount != null )
			{
				float cost = originalCostToComplete;
				cost = cost * (1f - discount.Discount);

				return (int)Mathf.Ceil(cost);
			}

			return originalCostToComplete;
		}
	}

	public int originalCostToComplete
	{
		get
		{
			var result = 0;
			// A free-charge challenge costs 0; otherwise the fixed ChallengeRechargeCost applies,
			// and the time-based price below is computed only when that value is 0.
			if (!challenge.isFreeCharge)
			{
				result = AppController.ChallengeRechargeCost;
				if (result == 0)
				{
					// gold a day = 130 sec = 5.1 coins
					// gold after a day = 240 sec = 10.8 coins
					var timeLeft = chargeTimeRemaining;

					var timeToComputeOver24Hours = 0f;
					var timeToComputeUnder24Hours = 0f;

					// Over a day...
					if (timeLeft.TotalHours > 24)
					{
						timeToComputeUnder24Hours = 60 * 60 * 24;
						timeToComputeOver24Hours = (float)(timeLeft.TotalSeconds - timeToComputeUnder24Hours);
					}
					else // under a day
					{
						timeToComputeUnder24Hours = (float)timeLeft.TotalSeconds;
					}

					// The first 24 hours left are priced at 10.8 per hour and any time beyond at
					// 5.1 per hour, each part rounded up: 30 hours left gives ceil(30.6) +
					// ceil(259.2) = 31 + 260 = 291.
					result = (int)(Mathf.Ceil(((5.1f) * timeToComputeOver24Hours) / 3600) + Mathf.Ceil((10.8f * timeToComputeUnder24Hours) / 3600));
				}
			}
			return result;
		}
	}

	public bool IsDiscounted
	{
		get
		{
			return this.Perk != null;
		}
	}

	public void Start()
	{
		// Available, Charging or Locked jump straight to Started; a challenge already Started is
		// left alone, so its setup does not run twice.
		if (state == ChallengeState.Available || state == ChallengeState.Charging || state == ChallengeState.Locked)
		{
			SetState(ChallengeState.Started);
			LoadNotifications();
			SendUpdatedNotification();
		}
	}

	public virtual void ChallengeLoaded()
	{
		Debug.Log("Woot! " + this.GetType().Name + " for " + challenge.gameMode);
		if (state == ChallengeState.Started) LoadNotifications();
	}

	public virtual void Update()
	{
		if (state == ChallengeState.Charging && !challenge.countDownDisabled)
		{
			if (this.chargeTimeRemaining.TotalSeconds <= 0)
			{
				NotificationManager.PostNotification(this, "ChallengeChargeCompleted", this);
				SetState(ChallengeState.Available);
				SendUpdatedNotification();
				AnalyticsManager.Log_Challenges_Recharge_Complete("time");
			}
		}
	}

	public static ActiveChallenge CreateChallenge(Challenge challenge)
	{
		switch(challenge.type)
		{
			case "WinGames": return new ChallengeWin(challenge);
			case "EarnPoints": return new ChallengeEarnPoints(challenge);
			case "Mug": return new ChallengeMug(challenge);
			case "AvoidMug": return new ChallengeAvoidMug(challenge);
			case "GO": return new ChallengeGo(challenge);
			case "FinishGames": return new ChallengeFinish(challenge);
			case "ScoreAction": return new ChallengeScoreAction(challenge);
			default: Debug.LogError("Unsupported challenge type: " + challenge.type); break;
		}

		return null;
	}
}
