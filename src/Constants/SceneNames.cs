/*
 * Names the fixed scenes and resolves the arena list. LevelDictionary maps arena scene names to
 * display names; it parses them from a config entry on first use and falls back to a built-in
 * table of six arenas when parsing yields no pair.
 */
using System.Collections.Generic;

namespace Constants
{
    public static class SceneNames
    {
        public const string BOOTLOADER              = "Bootloader";
        public const string LOGIN                   = "Login";
        public const string MAIN_MENU               = "MainMenu";
        public const string AI_AUTO                 = "AIAutomation";
        public const string SHOOTING_RANGE_SCENE    = "ShootingRange";
        public const string DAILY_CHALLENGE         = "DailyChallengeInitializer";
        public const string TUTORIAL_RANGE          = "TutorialRange";

        public static class LevelNames
        {
            /// <summary>
            /// Config format: entries split on '|', each split on ','. For example,
            /// "Sporest_Arena,Sporest|Underworld_Arena, Underworld" yields two pairs, with the
            /// spaces trimmed.
            /// </summary>
            const char OBJECT_DELIMITER = '|';
            const char PAIR_DELIMITER = ',';

            const string UNDERWORLD_ARENA   = "Underworld_Arena";
            const string CANDYLAND_ARENA    = "Candyland_Arena";
            const string SKYWORLD_ARENA     = "Skyworld_Arena";
            const string FUTURECITY_ARENA   = "FutureCity_Arena";
            const string SCIENCELAB_ARENA   = "ScienceLab_Arena";

            public const string SPOREST_NAME    = "Sporest";
            public const string UNDERWORLD_NAME = "Underworld";
            public const string CANDYLAND_NAME  = "Candyland";
            public const string SKYWORLD_NAME   = "Sky World";
            public const string FUTURECITY_NAME = "Future City";
            public const string SCIENCELAB_NAME = "Science Lab";

            public const string SPOREST_ARENA = "Sporest_Arena";

            /// <summary>
            /// Stays null until at least one valid pair is parsed; the getter uses that null as its
            /// not-yet-loaded signal.
            /// </summary>
            static Dictionary<string, string> _levelsDictionary;

            /// <summary>
            /// Not merged with the parsed list: once the config yields any pair, only the config
            /// arenas are returned.
            /// </summary>
            static Dictionary<string, string> _defaultArenas = new Dictionary<string, string>
            {
                { SPOREST_ARENA, SPOREST_NAME },
                { UNDERWORLD_ARENA, UNDERWORLD_NAME },
                { CANDYLAND_ARENA, CANDYLAND_NAME },
                { SKYWORLD_ARENA, SKYWORLD_NAME },
                { FUTURECITY_ARENA, FUTURECITY_NAME },
                { SCIENCELAB_ARENA, SCIENCELAB_NAME }
            };

            static void AddArenas()
            {
                string[] arenaList = ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.roomArenasList).Split(OBJECT_DELIMITER);

                foreach (string nameAndScene in arenaList)
                {
                    string[] pair = nameAndScene.Split(PAIR_DELIMITER);
                    // Entries with fewer than two parts, such as the empty string left by a
                    // trailing '|', are skipped; any parts after the second are ignored.
                    if (pair.Length > 1)
                    {
                        string sceneName = pair[0];
                        string levelName = pair[1];

                        if (!string.IsNullOrEmpty(sceneName) && !string.IsNullOrEmpty(levelName))
                        {
                            if (_levelsDictionary == null)
                                _levelsDictionary = new Dictionary<string, string>();

                            // Add throws on a scene name already present, so a repeated entry
                            // stops the parse there with that exception.
                            _levelsDictionary.Add(sceneName.Trim(), levelName.Trim());
                        }
                    }
                }
            }

            public static Dictionary<string, string> LevelDictionary
            {
                get
                {
                    // If the config yields no valid pair, the field stays null, so every access
                    // re-reads and re-parses the config before returning the defaults.
                    if(_levelsDictionary == null) //at this point arenas were not fetched yet
                    {
                        AddArenas();
                    }
                    
                    //just in case the server is down we return the default arenas
                    if(_levelsDictionary == null)
                        return _defaultArenas;
                    
                    return _levelsDictionary;
                }
            }
        }
    }
}
