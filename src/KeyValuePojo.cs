/*
 * One form field that WebApiManager posts: its name and its value.
 */
namespace TorriVik.RummySport
{
    public class KeyValuePojo
    {
        public string key;
        public string value;

        public KeyValuePojo(string key, string value)
        {
            this.key = key;
            this.value = value;
        }
    }
}
