// Stand-in for the Unity engine's text and UI components (TextMeshPro and UnityEngine.UI), with the
// members that the game's scripts and the player call.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : Component
    {
        public string text = "";
        public Color color = new Color(1, 1, 1, 1);
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
    }
}
