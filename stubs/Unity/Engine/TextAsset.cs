// Stand-in for the Unity engine's TextAsset (UnityEngine): an asset holding a text, and its bytes in UTF-8.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text)
        {
            this.text = text ?? string.Empty;
        }

        public string text { get; }
        public byte[] bytes => Encoding.UTF8.GetBytes(text);
    }
}
