/*
 * Holds the settings for one game: mode, difficulty, the player list, the counting and muggins
 * flags, and the number of cards dealt. The mode constructor fills in per-mode defaults and two
 * seats, the user at seat 0 and an AI at seat 1. DefaultForGameType then applies the difficulty
 * and countCards values saved for that mode through StorageManager under "StoredConfigDefaults",
 * and SaveDefaults writes them back to the same place. Only JsonProperty fields are serialized, so
 * DealCount and the difficulty name are worked out each time they are read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Cribbage;

namespace Cribbage
{[JsonObject(MemberSerialization.OptIn)]
    public class GameConfiguration
    {
        [JsonProperty]
        private GameType type;
        [JsonProperty]
        private int difficulty;
        [JsonProperty]
        private double version;
        [JsonProperty]
        private int playerToken;
        [JsonProperty]
        private int playerCount;
        [JsonProperty]
        private bool countCards;
        [JsonProperty]
        private bool muggins;
        [JsonProperty]
        private List<Player> players;
        [JsonProperty]
        private GameMode gameMode;
        [JsonProperty]
        public string freeplayId;

        #region Initialization
        [JsonConstructorAttribute]
        protected GameConfiguration()
        {
        }

        /// <summary>
        /// Modes not named in the switch keep the field defaults: countCards and muggins false,
        /// difficulty 0. Version 3.0, the single game type and token 0 are set for every mode.
        /// </summary>
        public GameConfiguration(GameMode gameMode)
        {
            this.gameMode = gameMode;
            version = 3.0;
            type = GameType.Single;
            playerToken = 0;

            switch(gameMode){
                case GameMode.Classic:
                    countCards = false;
                    muggins = false;
                    difficulty = 0;
                break;
                case GameMode.Muggins:
                    countCards = true;
                    muggins = true;
                    difficulty = 1;
                break;
                case GameMode.Shotgun:
                    countCards = false;
                    muggins = false;
                    difficulty = 1;
                break;
            }

            // This constructor builds two seats, although DealCount also handles three and four
            // players.
            playerCount = 2;

            players = new List<Player>();

            for(int i = 0; i < playerCount; i++){
                Player p = new Player();
                p.PlayerId = i;
                // Seat 0 is the local user, and every other seat is an AI opponent.
                if(i == 0){
                    p.Name = "Me";
                    p.Type = PlayerType.User;
                }else{
                    p.Name = "Opponent";
                    p.Type = PlayerType.AI;
                }
                players.Add(p);
            }
        }
        #endregion
        #region Properties
        public GameType Type
        {
            get { return type; }
            set { type = value; }
        }

        public int Difficulty
        {
            get { return difficulty; }
            set { difficulty = value; }
        }

        public double Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Exposes the serialized playerToken field under the name PlayerId.
        /// </summary>
        public int PlayerId
        {
            get { return playerToken; }
            set { playerToken = value; }
        }

        public int PlayerCount
        {
            get { return playerCount; }
            set { playerCount = value; }
        }

        public bool CountCards
        {
            get { return countCards; }
            set { countCards = value; }
        }

        public bool Muggins
        {
            get { return muggins; }
            set { muggins = value; }
        }

        public List<Player> Players
        {
            get { return players; }
            set { players = value; }
        }

        /// <summary>
        /// Cards dealt to each player, worked out from mode and player count. Classic, Muggins and
        /// ThreePlayer deal 6 with two players and 5 with three or four. Shotgun deals 4. Any other
        /// mode logs an error and returns 6.
        /// </summary>
        public int DealCount{
            get{
                if(gameMode == GameMode.Classic || gameMode == GameMode.Muggins || gameMode == GameMode.ThreePlayer){
                    int cnt = 6;
                    if(PlayerCount == 3){
                        cnt = 5;
                    }else if(PlayerCount == 4){
                        cnt = 5;
                    }
                    return cnt;
                }else if(gameMode == GameMode.Shotgun){
                    return 4;
                }else{
                    Debug.LogError("Unsupported game mode: " + gameMode.ToString());
                    return 6;
                }
            }
        }

        public GameMode GameMode{
            get{ return gameMode; }
        }   
        #endregion
        #region Convenience
        public string DifficultyString
        {
            get { return DifficultyToString(difficulty); }
        }

        /// <summary>
        /// Difficulties 0 and 1 share the lowest name, so a new Classic configuration (difficulty
        /// 0) shows the same name as Muggins or Shotgun (difficulty 1). Values outside 0 to 7 get
        /// the catch-all text.
        /// </summary>
        public static string DifficultyToString(int difficulty)
        {
            switch (difficulty)
            {
                case 0:
                case 1:
                    return "Coal";
                case 2:
                    return "Bronze";
                case 3:
                    return "Silver";
                case 4:
                    return "Gold";
                case 5:
                    return "Platinum";
                case 6:
                    return "Diamond";
                case 7:
                    return "Plutonium";
            }

            return "Beats me!";
        }
        #endregion
        #region Defaults
        /// <summary>
        /// Starts from the mode constructor, so when nothing is stored, or nothing is stored for
        /// this mode, the built-in defaults are returned. Stored entries are keyed by the mode's
        /// enum name.
        /// </summary>
        public static GameConfiguration DefaultForGameType(GameMode gameMode){
            Dictionary<string, object> defaults = StorageManager.LocalValue("StoredConfigDefaults") as Dictionary<string, object>;
            GameConfiguration config = new GameConfiguration(gameMode);
            if(defaults != null){
                string key = gameMode.ToString();
                if(defaults.ContainsKey(key)){
                    // A stored entry that is not a dictionary becomes null here, and
                    // InitWitDefaults then throws on its Keys.
                    config.InitWitDefaults(defaults[key] as Dictionary<string, object>);
                }
            }

            return config;
        }

        /// <summary>
        /// Applies only countCards and difficulty and ignores every other key. Difficulty goes
        /// through Convert.ToInt32, so any stored numeric type is accepted. countCards is cast
        /// directly and must be a bool.
        /// </summary>
        void InitWitDefaults(Dictionary<string, object> defaults){
            foreach(string key in defaults.Keys){
                if("countCards" == key){
                    countCards = (bool)defaults[key];
                }else if("difficulty" == key){
                    difficulty = Convert.ToInt32(defaults[key]);
                }
            }
        }

        /// <summary>
        /// The dictionary is stored once it is filled, since StorageManager writes it at once.
        /// </summary>
        public void SaveDefaults(){
            // Reads the existing map first, so entries saved for other modes survive and only this
            // mode's entry is replaced.
            Dictionary<string, object> defaults = StorageManager.LocalValue("StoredConfigDefaults") as Dictionary<string, object>;
            if(defaults == null){
                defaults = new Dictionary<string, object>();
            }

            defaults[gameMode.ToString()] = DefaultsForSave();
            StorageManager.SetLocalValue("StoredConfigDefaults", defaults);
        }

        /// <summary>
        /// Writes the same two keys that InitWitDefaults reads back.
        /// </summary>
        Dictionary<string, object> DefaultsForSave(){
            Dictionary<string, object> save = new Dictionary<string, object>();
            save["difficulty"] = difficulty;
            save["countCards"] = countCards;

            return save;
        }
        #endregion
        #region Player names
        /// <summary>
        /// Looks the player up by list position, so it relies on seat ids matching list order as
        /// the constructor sets them. An id outside the list throws.
        /// </summary>
        public string NameForPlayer(int playerId){
            return players[playerId].Name;
        }
        #endregion
    }
}
