/*
 * Sound and vibration setting, saved in PlayerPrefs as an int: ON 0, OFF 1.
 */
namespace TorriVik.RummySport
{
    public enum OnOffOption
    {
        ON,
        OFF
    }
}
