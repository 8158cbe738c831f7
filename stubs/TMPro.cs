// Plain stand-in for TextMeshPro: only what the game's scripts use.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text;
    }
}
