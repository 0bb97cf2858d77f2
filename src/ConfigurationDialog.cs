using System;
using UnityEngine;
using UnityEngine.UI;
using Cribbage;

/// <summary>
/// Shows a game configuration (game mode, difficulty, manual counting) and lets the player change
/// it. Starting saves the choice as the mode's defaults and hands the configuration on: to the
/// handler given to Show, or, for the dialog of the configuration scene, to a new game.
/// </summary>
public class ConfigurationDialog : PresentableCanvas
{
	public Text gameModeLabel;
	public Text difficultyLabel;
	public Button cancelButton;

	GameConfiguration configuration;
	bool cancelable = true;
	Action<GameConfiguration> completionHandler;

	/// <summary>
	/// The dialog of the configuration scene edits the configuration AppController holds. Read
	/// before Show has set one (children are enabled while the prefab is instantiated), it falls
	/// back to that one, or to the Classic defaults.
	/// </summary>
	public GameConfiguration Configuration
	{
		get
		{
			if (configuration == null)
			{
				configuration = AppController.ActiveConfiguration;
			}
			if (configuration == null)
			{
				configuration = GameConfiguration.DefaultForGameType(GameMode.Classic);
			}
			return configuration;
		}
	}

	/// <summary>
	/// A dialog that is not cancelable can only be left by starting. Without the prefab the
	/// configuration is taken as given.
	/// </summary>
	public static void Show(GameConfiguration configuration, bool cancelable, Action<GameConfiguration> handler)
	{
		var dialog = LoadPrefab<ConfigurationDialog>();
		if (dialog == null)
		{
			Finish(configuration, handler);
			return;
		}

		dialog.configuration = configuration;
		dialog.cancelable = cancelable;
		dialog.completionHandler = handler;
	}

	void Start()
	{
		AnalyticsManager.Log_Tutorial_ReachedConfig();
		if (cancelButton != null)
		{
			cancelButton.gameObject.SetActive(cancelable);
		}
		UpdateLabels();
	}

	void UpdateLabels()
	{
		gameModeLabel.text = Configuration.GameMode.ToString();
		difficultyLabel.text = Configuration.DifficultyString;
	}

	public void SetDifficulty(int difficulty)
	{
		Configuration.Difficulty = difficulty;
		UpdateLabels();
	}

	public void ToggleCountCards()
	{
		Configuration.CountCards = !Configuration.CountCards;
	}

	public void StartGame()
	{
		Finish(Configuration, completionHandler);
		base.Dismiss();
	}

	static void Finish(GameConfiguration configuration, Action<GameConfiguration> handler)
	{
		configuration.SaveDefaults();
		AnalyticsManager.Log_CreatedGame(configuration);
		AnalyticsManager.Log_Tutorial_StartedNewGame(configuration);

		if (handler != null)
		{
			handler(configuration);
		}
		else
		{
			AppController.StartGame(GameBoard.BoardWithConfiguration(configuration));
		}
	}

	public void Cancel()
	{
		if (cancelable)
		{
			Dismiss();
		}
	}

	/// <summary>
	/// Leaving the dialog of the configuration scene goes back to the main menu; a dialog from
	/// Show just closes, without calling its handler.
	/// </summary>
	public override void Dismiss()
	{
		if (completionHandler == null)
		{
			AppController.ShowMainMenu();
		}
		base.Dismiss();
	}
}
