// Stand-in for the Unity engine's web requests (WWWForm, WWW): the form is posted for real over
// HTTP, form-encoded, and a coroutine that yields the WWW waits until the answer is in.
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = System.TimeSpan.FromSeconds(10) };
        private static Task previous = Task.CompletedTask;
        private readonly Task<(string text, string error)> request;

        /// <summary>Requests go out one after another, in the order they were made.</summary>
        public WWW(string url, WWWForm form) {
            previous = request = Post(previous, url, form);
        }

        private static async Task<(string, string)> Post(Task before, string url, WWWForm form) {
            await before;
            try {
                using (HttpResponseMessage response = await client.PostAsync(url, new FormUrlEncodedContent(form.fields))) {
                    string body = await response.Content.ReadAsStringAsync();
                    return response.IsSuccessStatusCode ? (body, null) : (body, (int)response.StatusCode + " " + response.ReasonPhrase);
                }
            } catch (System.Exception e) {
                return (string.Empty, e.Message);
            }
        }

        /// <summary>Blocks until the answer is in, so a run does not depend on the network's timing.</summary>
        internal void Wait() { request.Wait(); }
        public string text { get { return request.Result.text; } }
        public string error { get { return request.Result.error; } }
    }
}
