namespace TorriVik.RummySport
{
    /// <summary>
    /// What went wrong in a PlayFab call; the callbacks get null when nothing did.
    /// </summary>
    public class PlayFabControllerError
    {
        public string ErrorMessage;
    }
}
