// Plain stand-in for Unity's UI and scene management: only what the game's scripts use.
namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float minValue = 0f;
        public float maxValue = 1f;
        private float current;

        // Kept within minValue..maxValue, as a slider does
        public float value
        {
            get { return current; }
            set { current = value < minValue ? minValue : value > maxValue ? maxValue : value; }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // The scripts only name this namespace
    public static class SceneManager
    {
    }
}
