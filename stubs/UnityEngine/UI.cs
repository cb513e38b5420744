// Stand-in for Unity's UI widgets (UnityEngine.UI; Unity is not here): the values and events the game uses.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Behaviour
    {
        public bool interactable = true;
        public UnityEvent onClick { get; private set; } = new UnityEvent();

        internal override Component CloneValues()
        {
            var copy = (Button)base.CloneValues();
            copy.onClick = new UnityEvent();
            return copy;
        }
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public float fillAmount = 1;
        public Sprite sprite;
    }

    public class InputField : Behaviour
    {
        public string text = "";
    }

    /// <summary>A value in 0…1; onValueChanged fires when it changes.</summary>
    public class Slider : Behaviour
    {
        float value_;
        public UnityEvent<float> onValueChanged { get; private set; } = new UnityEvent<float>();

        public float value
        {
            get => value_;
            set
            {
                // Clamps to a fixed 0 to 1 range; Unity's Slider clamps to its minValue and
                // maxValue, which only default to 0 and 1, and can also round to whole numbers.
                var v = value < 0 ? 0 : value > 1 ? 1 : value;
                if (v == value_) return;
                value_ = v;
                onValueChanged.Invoke(v);
            }
        }

        internal override Component CloneValues()
        {
            var copy = (Slider)base.CloneValues();
            copy.onValueChanged = new UnityEvent<float>();
            return copy;
        }
    }

    /// <summary>onValueChanged fires when isOn changes.</summary>
    public class Toggle : Behaviour
    {
        bool isOn_;
        public UnityEvent<bool> onValueChanged { get; private set; } = new UnityEvent<bool>();

        public bool isOn
        {
            get => isOn_;
            set
            {
                if (value == isOn_) return;
                isOn_ = value;
                onValueChanged.Invoke(value);
            }
        }

        internal override Component CloneValues()
        {
            var copy = (Toggle)base.CloneValues();
            copy.onValueChanged = new UnityEvent<bool>();
            return copy;
        }
    }
}
