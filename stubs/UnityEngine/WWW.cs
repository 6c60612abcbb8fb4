// Stand-in for Unity's WWW: a GET over real HTTP (HttpClient) or a file:// read, waited on by a coroutine.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> task;

        public WWW(string url)
        {
            task = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Task.Run(() => File.ReadAllBytes(url.Substring(7))) : Get(url);
        }

        static async Task<byte[]> Get(string url)
        {
            using var r = await client.GetAsync(url);
            if (!r.IsSuccessStatusCode) throw new Exception((int)r.StatusCode + " " + r.ReasonPhrase);
            return await r.Content.ReadAsByteArrayAsync();
        }

        public bool isDone => task.IsCompleted;
        // the game clock is the host's: a pending transfer holds a frame at most its own length in real time
        public override bool keepWaiting => !isDone && !((IAsyncResult)task).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
        public string error => task.IsFaulted ? task.Exception.GetBaseException().Message : null;
        public byte[] bytes => task.IsCompletedSuccessfully ? task.Result : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public Texture2D texture
        {
            get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; }
        }
    }
}
