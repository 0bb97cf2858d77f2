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
        // A key never saved reads as 0, so the override is off; only a stored 1 turns it on.
        return 1 == PlayerPrefs.GetInt(name);
    }
    
    public static BoardOverrides OverridesForBoard(GameBoard board) {
        var gameMode = board.Configuration.GameMode;
        
        // Prefixing with the game mode keeps a separate override set per mode.
        var o  = gameMode + ":override";
        var k1 = gameMode + ":p1";
        var k2 = gameMode + ":p1p";
        var k3 = gameMode + ":p2";
        var k4 = gameMode + ":p2p";

        return new BoardOverrides
        {
            enabled = GetBool(o), 
            p1 = PlayerPrefs.GetInt(k1), 
            p1p = PlayerPrefs.GetInt(k2), 
            p2 = PlayerPrefs.GetInt(k3), 
            p2p = PlayerPrefs.GetInt(k4), 
        };
    }

    public static void ApplyOverridesToBoard(GameBoard board) {
        var o = OverridesForBoard(board);
        // Scores stay untouched unless enabled; once enabled, unsaved score keys apply as 0.
        if(o.enabled){
            board.CurrentScores[0] = o.p1;
            board.CurrentScores[1] = o.p2;
            board.PreviousScores[0] = o.p1p;
            board.PreviousScores[1] = o.p2p;
        }
    }
}
