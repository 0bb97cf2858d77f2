/*
 * Reads and records game results per mode and difficulty. StatisticsCollection sums counts from a
 * nested dictionary keyed by difficulty, then mode name, then short result codes.
 * StatisticsManager builds keys of the form mode-league-type and reads or increments them through
 * PlayFabManager. Recording a game raises both its result counter and the mode's game count, and
 * completed-game totals add up those game counts over difficulties 1 to 6. It also maps a hand
 * score to a value in a fixed table.
 */
using System;
using System.Collections.Generic;
using Cribbage;

public class StatisticsCollection
{
    public enum StatisticType
    {
        Wins,
        WinSkunks,
        WinDoubleSkunks,
        Losses,
        LossSkunks,
        LossDoubleSkunks,
        TotalWins,
        TotalLosses,
    }

    /// <summary>
    /// The outer key is the difficulty as text, the middle key is the mode name, and the inner keys
    /// are result codes.
    /// </summary>
    Dictionary<string, object> dict;

    public StatisticsCollection(Dictionary<string, object> dict)
    {
        this.dict = dict;
    }

    /// <summary>
    /// A missing difficulty or mode returns 0 instead of throwing, and a missing code adds nothing.
    /// Each stored count goes through Convert.ToInt32, so any numeric type works.
    /// </summary>
    public int GetStatistic(GameMode gameMode, int difficulty, StatisticType statType)
    {
        string difficultyKey = difficulty.ToString();
        if (!dict.ContainsKey(difficultyKey))
        {
            return 0;
        }

        Dictionary<string, object> difficultyStats = dict[difficultyKey] as Dictionary<string, object>;
        string gameModeKey = gameMode.ToString();
        if (!difficultyStats.ContainsKey(gameModeKey))
        {
            return 0;
        }

        Dictionary<string, object> gameModeStats = difficultyStats[gameModeKey] as Dictionary<string, object>;
        string[] statKeys = KeysForStatisticType(statType);
        int count = 0;
        foreach (string typeKey in statKeys)
        {
            if (gameModeStats.ContainsKey(typeKey))
            {
                count += Convert.ToInt32(gameModeStats[typeKey]);
            }
        }

        return count;
    }
    /// <summary>
    /// Maps each type to its stored codes. The totals combine the plain, skunk and double-skunk
    /// codes, so TotalWins sums w, ws and wds.
    /// </summary>
    string[] KeysForStatisticType(StatisticType statType)
    {
        string[] ret = null;
        switch (statType)
        {
            case StatisticType.LossDoubleSkunks:
                ret = new string[] { "lds" };
                break;
            case StatisticType.Losses:
                ret = new string[] { "l" };
                break;
            case StatisticType.LossSkunks:
                ret = new string[] { "ls" };
                break;
            case StatisticType.TotalLosses:
                ret = new string[] { "l", "ls", "lds" };
                break;
            case StatisticType.TotalWins:
                ret = new string[] { "w", "ws", "wds" };
                break;
            case StatisticType.WinDoubleSkunks:
                ret = new string[] { "wds" };
                break;
            case StatisticType.Wins:
                ret = new string[] { "w" };
                break;
            case StatisticType.WinSkunks:
                ret = new string[] { "ws" };
                break;
        }

        return ret;
    }
}

public class StatisticsManager
{
    /// <summary>
    /// Indexed directly by hand score: 30 entries covering scores 0 through 29.
    /// </summary>
    static float[] handPercentages = new float[]{0.00f, 7.89f, 8.67f, 30.55f, 34.48f, 56.60f, 62.02f, 75.77f, 81.58f, 90.18f, 92.90f, 95.79f, 
        96.11f, 98.49f, 98.60f, 99.28f, 99.34f, 99.78f, 99.87f, 99.87f, 99.89f, 99.95f, 99.96f, 99.97f, 99.97f, 99.97f, 99.97f, 99.97f, 
        99.99f, 100.00f};

    public StatisticsManager()
    {

    }

    public static int GetStatistic(string key){
        return PlayFabManager.GetStatistic(key);
    }

    static int GetHighScore(string key){
            return PlayFabManager.GetHighScoreStatistic(key);
    }

    /// <summary>
    /// Weights results by skunk level: plain 1, skunk 2, double skunk 3. For example, 4 wins, 1
    /// skunk win and no double skunks give 4 + 2 = 6.
    /// </summary>
    public static int GetWinLossStatistic(GameMode gameMode, int difficulty, bool win)
    {
        int ret = 0;
        if (win)
        {
            ret += GetStatistic(gameMode, difficulty, StatisticType.Victory);
            ret += 2 * GetStatistic(gameMode, difficulty, StatisticType.VictorySkunk);
            ret += 3 * GetStatistic(gameMode, difficulty, StatisticType.VictoryDoubleSkunk);
        }
        else
        {
            ret += GetStatistic(gameMode, difficulty, StatisticType.Loss);
            ret += 2 * GetStatistic(gameMode, difficulty, StatisticType.LossSkunk);
            ret += 3 * GetStatistic(gameMode, difficulty, StatisticType.LossDoubleSkunk);
        }

        return ret;
    }

    public static int GetStatistic(GameMode gameMode, int difficulty, StatisticType type)
    {
        string key = StatisticKey(gameMode, difficulty, type);
        return GetStatistic(key);
    }

    /// <summary>
    /// Picks the single counter that a finished game increments, from the win and skunk flags.
    /// </summary>
    static StatisticType GetStatisticType(bool iWon, bool isSkunk, bool isDoubleSkunk)
    {
        if (iWon)
        {
            // Every double skunk is also a skunk, so a skunk counts only when it is not double.
            if (isSkunk && !isDoubleSkunk)
            {
                return StatisticType.VictorySkunk;
            }
            else if (isDoubleSkunk)
            {
                return StatisticType.VictoryDoubleSkunk;
            }

            return StatisticType.Victory;
        }

        if (isSkunk && !isDoubleSkunk)
        {
            return StatisticType.LossSkunk;
        }
        else if (isDoubleSkunk)
        {
            return StatisticType.LossDoubleSkunk;
        }

        return StatisticType.Loss;
    }

    public static int TotalDollarsSpent
    {
        get
        {
            return GetStatistic("PlayerTotalDollarsSpent");
        }
    }

    /// <summary>
    /// Sums only Classic, Muggins and Shotgun, whereas CompletedGameCount covers every GameMode
    /// value.
    /// </summary>
    public static int TotalGameCount
    {
        get
        {
            return GetCompletedGameCount(GameMode.Classic) + GetCompletedGameCount(GameMode.Muggins) + GetCompletedGameCount(GameMode.Shotgun);
        }
    }

    /// <summary>
    /// Difficulty 0 is recorded as 1, so games at those two levels share counters. Each game adds
    /// 1.
    /// </summary>
    public static void RecordGameStatistics(GameBoard board)
    {
        StatisticType statType = GetStatisticType(board.iWon, board.IsSkunk, board.IsDoubleSkunk);
        int difficulty = board.Configuration.Difficulty;
        if(difficulty == 0){
            difficulty = 1;
        }
        RecordGameStatistics(board.Configuration.GameMode, difficulty, statType, 1);
    }

    /// <summary>
    /// Converts the league to a difficulty and reuses the int overload, so both overloads build the
    /// same key.
    /// </summary>
    public static string StatisticKey(GameMode gameMode, LeagueType leagueType, StatisticType statisticType)
    {
        int difficulty = LeagueManager.LeagueTypeToDifficulty(leagueType);
        return StatisticKey(gameMode, difficulty, statisticType);
    }

    public static string StatisticKey(GameMode gameMode, int difficulty, StatisticType statisticType)
    {
        // The key is the mode name, the league type for the difficulty, and the statistic type,
        // joined by dashes.
        return string.Format("{0}-{1}-{2}", gameMode.ToString(), LeagueManager.DifficultyToLeagueType(difficulty), statisticType);
    }

    /// <summary>
    /// Every recorded result also increments the GameCount key, which GetCompletedGameCount later
    /// sums.
    /// </summary>
    private static void RecordGameStatistics(GameMode gameMode, int difficulty, StatisticType statisticType, int value)
    {
        PlayFabManager.IncrementStatistic(StatisticKey(gameMode, difficulty, statisticType), value);
        PlayFabManager.IncrementStatistic(StatisticKey(gameMode, difficulty, StatisticType.GameCount), 1);   
    }

    /// <summary>
    /// Keeps a best value: only a higher count replaces the stored high score, and equal or lower
    /// counts change nothing.
    /// </summary>
    public static void RecordHandCount(GameMode gameMode, int difficulty, int count)
    {
        string key = StatisticKey(gameMode, difficulty, StatisticType.BestHand);
        int currentBest = GetHighScore(key);

        if(difficulty == 0){
            difficulty = 1;
        }
        if (count > currentBest)
        {
            PlayFabManager.SetHighScoreStatistic(key, count);
        }
    }

    public static int GetCompletedGameCount(GameMode gameMode)
    {
        int count = 0;
        // Sums game counts for difficulties 1 through 6. The board recorder maps difficulty 0 to
        // 1, so those games fall inside this range.
        for (int i = 1; i < 7; i++)
        {
            string key = StatisticKey(gameMode, i, StatisticType.GameCount);
            count += GetStatistic(key);
        }

        return count;
    }

    public static int CompletedGameCount
    {
        get
        {
            int count = 0;
            // Walks every defined GameMode value, so any mode in the enum is included in the
            // total.
            GameMode[] modes = (GameMode[])Enum.GetValues(typeof(GameMode));
            foreach (GameMode gameMode in modes)
            {
                count += GetCompletedGameCount(gameMode);
            }

            return count;
        }
    }

    #region Hand Percentages

    /// <summary>
    /// Negative scores and scores of 30 or more return 0 instead of throwing. Score 29 reads the
    /// last entry.
    /// </summary>
    public static float PercentageForHandScore(int score)
    {
        float ret = 0.0f;
        if (score >= 0 && score < handPercentages.Length)
        {
            ret = handPercentages[score];
        }

        return ret;
    }

    #endregion

}
