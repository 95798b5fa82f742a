// Stand-in for Unity's UI and event system (the engine is not here): plain data components that
// keep what the scripts set; the host delivers pointer, drag and move events.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        Material material_;
        public Color color = Color.white;
        public Material material { get => material_ ?? (material_ = new Material()); set => material_ = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>
        /// Both do nothing here, and nothing is drawn; in Unity they mark the graphic for a
        /// rebuild.
        /// </summary>
        public void SetAllDirty() { }
        public void SetMaterialDirty() { }
    }

    public class Text : Graphic { public string text = ""; }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Selectable : Behaviour
    {
        Image image_;
        public bool interactable = true;
        public Image image { get => image_ ?? GetComponent<Image>(); set => image_ = value; }
        public bool IsInteractable() => interactable && enabled;
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool isOn;
        public ToggleGroup group;
    }

    public class ToggleGroup : Behaviour { }

    public class Slider : Selectable { public float value; }

    public class ScrollRect : Behaviour { public RectTransform content; }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position, pressPosition, delta;
        public int pointerId;
    }

    public class AxisEventData : BaseEventData { public Vector2 moveVector; }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys the scene and runs the loader the host registered.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.Clear();
            Engine.sceneLoader?.Invoke(sceneBuildIndex);
        }
    }
}
