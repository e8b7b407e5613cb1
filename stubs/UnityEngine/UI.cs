// Stand-in for the game engine's UI components (UnityEngine.UI): what a player sees of them is
// their state; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public float fillAmount = 1;
        public Sprite overrideSprite;
    }

    /// <summary>
    /// The host taps it: onClick runs only while it is interactable and active.
    /// </summary>
    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>
    /// The typed text is shown by textComponent, kept in step with it.
    /// </summary>
    public class InputField : Behaviour
    {
        public Text textComponent;
        string _text = "";

        public string text
        {
            get => _text;
            set => textComponent.text = _text = value;
        }
    }
}
