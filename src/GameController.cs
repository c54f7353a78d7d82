using System;
using System.Collections.Generic;

namespace TorriVik.RummySport
{
    /// <summary>
    /// Holds the game's state and starts the game: loads the player's data and opens the home page.
    /// </summary>
    public class GameController : SingletonMonoBehaviour<GameController>
    {
        public bool isSound = true;
        public bool isVibrate = true;
        public AlertWindow alertWindow;

        /// <summary>
        /// Raised each time the player data is replaced.
        /// </summary>
        public event Action onPlayerDataChanged;

        private PlayerData currentPlayerData;

        public PlayerData CurrentPlayerData
        {
            get { return currentPlayerData; }
            set
            {
                currentPlayerData = value;
                onPlayerDataChanged?.Invoke();
            }
        }

        void Start()
        {
            SingletonMonoBehaviour<PlayFabManager>.Instance.FetchPlayerReadOnlyData(new List<string>(), (PlayFabControllerError error) =>
            {
                if (error != null)
                {
                    LoggerUtils.LogError(error.ErrorMessage);
                }
            });
            MenuTab.instance.OpenHomePage();
        }
    }
}
