/*
 * Fetches the player's read-only data from PlayFab and, on success, replaces GameController's
 * player data before calling back, so onPlayerDataChanged listeners run first. On failure the
 * player data stays as it was, and the callback gets the error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;

namespace TorriVik.RummySport
{
    public class PlayFabManager : SingletonMonoBehaviour<PlayFabManager>
    {
        /// <summary>
        /// Replaces GameController.CurrentPlayerData with the player's read-only data; the
        /// callback gets null, or what went wrong.
        /// </summary>
        public void FetchPlayerReadOnlyData(List<string> keys, Action<PlayFabControllerError> callback)
        {
            PlayFabClientAPI.GetUserReadOnlyData(new GetUserDataRequest { Keys = keys }, (GetUserDataResult result) =>
            {
                // Each record is cut down to its Value string, the form PlayerData takes.
                SingletonMonoBehaviour<GameController>.Instance.CurrentPlayerData = new PlayerData(result.Data.ToDictionary(pair => pair.Key, pair => pair.Value.Value));
                callback?.Invoke(null);
            }, (PlayFabError error) =>
            {
                callback?.Invoke(new PlayFabControllerError { ErrorMessage = error.ErrorMessage });
            });
        }
    }
}
