// Stand-in for Unity UI (UnityEngine.UI) and the WWW class: only what the scripts use. Fades run
// over game or real time; WWW reads file:// and http:// addresses for real.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Events;

namespace UnityEngine
{
    public class CanvasRenderer
    {
        float alpha = 1f;
        public void SetAlpha(float a) => alpha = a;
        public float GetAlpha() => alpha;
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task<byte[]> load;
        public string url { get; }
        public WWW(string url)
        {
            this.url = url;
            var uri = new Uri(url);
            if (uri.IsFile)
                try { load = Task.FromResult(File.ReadAllBytes(uri.LocalPath)); }
                catch (Exception e) { load = Task.FromException<byte[]>(e); }
            else load = http.GetByteArrayAsync(uri);
        }
        public bool isDone => load.IsCompleted;
        /// <summary>
        /// Jumps from 0 to 1 on completion here, with no partial values as in Unity.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;
        public string error => load.IsFaulted ? load.Exception.InnerException.Message : null;
        public byte[] bytes => load.IsCompletedSuccessfully ? load.Result : null;
        public string text => bytes == null ? null : Encoding.UTF8.GetString(bytes);
        /// <summary>
        /// Gives a blank 50 by 50 texture named after the file here, whatever bytes were read,
        /// while Unity decodes the downloaded image.
        /// </summary>
        public Texture2D texture => new Texture2D(50, 50) { name = Path.GetFileName(new Uri(url).LocalPath) };
        public AudioClip GetAudioClip() => AudioClip.Create(Path.GetFileName(new Uri(url).LocalPath));
        public static string EscapeURL(string s) => Uri.EscapeDataString(s);
        public void Dispose() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        [NonSerialized] CanvasRenderer renderer;
        [NonSerialized] Action fade;
        public CanvasRenderer canvasRenderer => renderer ??= new CanvasRenderer();

        /// <summary>Moves the renderer's alpha to the target over the duration, frame by frame.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            var cr = canvasRenderer;
            float from = cr.GetAlpha(), t = 0;
            Engine.tweens.Remove(fade);
            Action step = null;
            step = () =>
            {
                t += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetAlpha(duration <= 0 || t >= duration ? alpha : from + (alpha - from) * t / duration);
                if (t >= duration || destroyed) Engine.tweens.Remove(step);
            };
            Engine.tweens.Add(fade = step);
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public VerticalWrapMode verticalOverflow;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Button : MonoBehaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>The call the editor wires: a method name and its int or string argument.</summary>
        public string call, argument;

        /// <summary>A finger's press: the listeners the scripts add, then the wired call on the
        /// nearest component, from the button up through its parents, that has the method.</summary>
        public void Press()
        {
            if (!interactable) return;
            onClick.Invoke();
            if (call == null) return;
            for (var t = transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.comps.ToList())
                {
                    var m = Engine.FindMethod(c.GetType(), call, argument == null ? 0 : 1, true);
                    if (m == null) continue;
                    var args = argument == null ? new object[0]
                        : new object[] { m.GetParameters()[0].ParameterType == typeof(int) ? int.Parse(argument) : argument };
                    try { m.Invoke(c, args); }
                    catch (System.Reflection.TargetInvocationException ex) { Engine.LogException(ex.InnerException); }
                    return;
                }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public void StopMovement() { }
    }
}
