using TMPro;
using UnityEngine;

namespace TorriVik.RummySport
{
    /// <summary>
    /// Popup page with a coloured title and a message.
    /// </summary>
    public class AlertWindow : UIHandler
    {
        public TextMeshProUGUI titleText;
        public TextMeshProUGUI messageText;

        public void ShowMessage(string message, string title, string colourHex)
        {
            titleText.text = title;
            ColorUtility.TryParseHtmlString(colourHex, out Color colour);
            titleText.color = colour;
            messageText.text = message;
            ShowMe();
        }
    }
}
