/*
 * Loads per-game-mode score overrides from PlayerPrefs and, if that mode's override flag is set,
 * copies them into the board's current and previous scores.
 */
using Cribbage;
using UnityEngine;

struct BoardOverrides
{
    public bool enabled;
    public int p1;
    public int p1p;
    public int p2;
    public int p2p;

    static bool GetBool(string name) {
        // True only when the stored int is exactly 1, and a missing key reads as 0, so false.
        return 1 == PlayerPrefs.GetInt(name);
    }
    
    public static BoardOverrides OverridesForBoard(GameBoard board) {
        var gameMode = board.Configuration.GameMode;
        
        // Each key is the game mode's string form plus a suffix, so every mode keeps its own set.
        var enabledKey = gameMode + ":override";
        var p1Key = gameMode + ":p1";
        var p1pKey = gameMode + ":p1p";
        var p2Key = gameMode + ":p2";
        var p2pKey = gameMode + ":p2p";

        return new BoardOverrides
        {
            enabled = GetBool(enabledKey), 
            p1 = PlayerPrefs.GetInt(p1Key), 
            p1p = PlayerPrefs.GetInt(p1pKey), 
            p2 = PlayerPrefs.GetInt(p2Key), 
            p2p = PlayerPrefs.GetInt(p2pKey), 
        };
    }

    public static void ApplyOverridesToBoard(GameBoard board) {
        var overrides = OverridesForBoard(board);
        // When disabled, the board's scores are left unchanged.
        if(overrides.enabled){
            board.CurrentScores[0] = overrides.p1;
            board.CurrentScores[1] = overrides.p2;
            // The p1p and p2p values fill the previous scores.
            board.PreviousScores[0] = overrides.p1p;
            board.PreviousScores[1] = overrides.p2p;
        }
    }
}
