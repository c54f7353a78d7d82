/*
 * Posts form data with HttpClient inside a coroutine. The request runs as a task while the
 * coroutine yields once per frame, so frames keep running, and the callback runs in the first
 * frame that finds the task done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace TorriVik.RummySport
{
    public class WebApiManager : SingletonMonoBehaviour<WebApiManager>
    {
        /// <summary>
        /// Posts the params as a form; the callback gets (true, null, body) for a 2xx answer,
        /// else (false, error, null). Frames go on while the answer is awaited.
        /// </summary>
        public void GetNetWorkCall(NetworkCallType callType, string url, List<KeyValuePojo> parameters, Action<bool, string, string> callback, int timeoutSeconds)
        {
            // The coroutine belongs to this component and stops, with no callback, if its object
            // becomes inactive.
            StartCoroutine(DoNetWorkCall(url, parameters, callback, timeoutSeconds));
        }

        private IEnumerator DoNetWorkCall(string url, List<KeyValuePojo> parameters, Action<bool, string, string> callback, int timeoutSeconds)
        {
            using HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(timeoutSeconds) };
            FormUrlEncodedContent form = new FormUrlEncodedContent(parameters.Select(p => new KeyValuePair<string, string>(p.key, p.value)));
            Task<HttpResponseMessage> request = client.PostAsync(url, form);
            // Yielding null resumes the routine on the next frame; this only polls the task and
            // does not wait on it.
            while (!request.IsCompleted)
            {
                yield return null;
            }
            // A faulted or cancelled task, or a status outside 2xx, takes the failure branch.
            if (request.IsCompletedSuccessfully && request.Result.IsSuccessStatusCode)
            {
                // Result blocks this frame until the body has been read.
                callback(true, null, request.Result.Content.ReadAsStringAsync().Result);
            }
            else
            {
                // A non-2xx answer gives its reason phrase, e.g. "Not Found"; a fault gives the
                // base exception message. A cancelled task, as from the client timeout, has no
                // Exception, so it gives "timed out".
                callback(false, request.IsCompletedSuccessfully ? request.Result.ReasonPhrase : request.Exception?.GetBaseException().Message ?? "timed out", null);
            }
        }
    }
}
