/*
 * Kind of request handed to WebApiManager, whose call posts a form.
 */
namespace TorriVik.RummySport
{
    public enum NetworkCallType
    {
        POST_METHOD_USING_FORMDATA
    }
}
