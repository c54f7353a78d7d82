// Plain stand-in for the PlayFab client (a sign-in and back-end service, not rebuilt here): serves
// the player's read-only data from a JSON file of string values. Its path is a setting: the
// PLAYFAB_PLAYER_DATA variable, else playfab-player.json beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string PlayerDataFile = Environment.GetEnvironmentVariable("PLAYFAB_PLAYER_DATA") ?? Path.Combine(AppContext.BaseDirectory, "playfab-player.json");
    }

    public class PlayFabError
    {
        public string ErrorMessage;
    }

    public static class PlayFabClientAPI
    {
        /// <summary>No keys asks for all of them.</summary>
        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            Dictionary<string, string> data;
            try
            {
                data = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(PlayFabSettings.PlayerDataFile));
            }
            catch (Exception e) when (e is IOException || e is JsonException)
            {
                errorCallback(new PlayFabError { ErrorMessage = e.Message });
                return;
            }
            GetUserDataResult result = new GetUserDataResult();
            foreach (KeyValuePair<string, string> pair in data)
            {
                if (request.Keys == null || request.Keys.Count == 0 || request.Keys.Contains(pair.Key))
                    result.Data[pair.Key] = new UserDataRecord { Value = pair.Value };
            }
            resultCallback(result);
        }
    }
}

namespace PlayFab.ClientModels
{
    public class GetUserDataRequest
    {
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
    }

    public class UserDataRecord
    {
        public string Value;
    }
}
