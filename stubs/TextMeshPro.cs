// Stand-in for TextMeshPro (TMPro.TextMeshProUGUI), written for this project: not the library. It only holds the text and its look.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Behaviour
    {
        public string text;
        public Color color = new Color(1, 1, 1, 1);
        public float fontSize;
    }
}
