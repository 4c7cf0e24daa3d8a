using UnityEngine;

namespace ObmeLorEngine.Core
{
    /// <summary>
    /// The root object of a running game, kept as a single instance: it says which game and build
    /// run on this device and where the game is (state, mode, type). Each game derives its own
    /// manager from it.
    /// </summary>
    public abstract class GameManager : MonoBehaviour
    {
        /// <summary>
        /// The one live manager; the derived manager sets it when it starts.
        /// </summary>
        protected static GameManager _instance;

        /// <summary>
        /// The build's major version, which server patches are matched against.
        /// </summary>
        [SerializeField]
        private int _gameVersion;

        public Enums.GameState GameState { get; set; }

        public Enums.GameMode CurrentGameMode { get; set; }

        public Enums.GameType CurrentGameType { get; set; }

        public string DeviceSerial { get; set; }

        public ObmeLor.Common.Enums.Games Game { get; set; }

        public int GameVersion
        {
            get { return _gameVersion; }
        }

        /// <summary>
        /// The major version of the patches installed on this device.
        /// </summary>
        public int PatchVersion { get; set; }

        /// <summary>
        /// The platform this build runs on; server patches name the platform they are built for.
        /// </summary>
        public RuntimePlatform GamePlatform
        {
            get { return Application.platform; }
        }
    }
}
