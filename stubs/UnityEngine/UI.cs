// Stand-in for Unity's rendering and UI components (Camera, Canvas, Sprite, SpriteRenderer,
// UnityEngine.UI, UnityEngine.EventSystems): property holders that the game reads back; nothing draws.
// The EventSystem routes the host's pointer and submit to the handler interfaces.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public static Sprite Create(string name) => new Sprite { name = name };
    }

    public class Material : Object { }
    public class Texture : Object { }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Renderer : Component
    {
        [field: SerializeField] public bool enabled { get; set; } = true;
        [field: SerializeField] public int sortingLayerID { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
        [field: SerializeField] public Material material { get; set; }
        /// <summary>
        /// This is true whenever the renderer is enabled and its object is active here, while
        /// Unity's isVisible also needs some camera to see the renderer.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public class SpriteRenderer : Renderer
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public bool flipX { get; set; }
        [field: SerializeField] public bool flipY { get; set; }
    }

    public class Canvas : Behaviour
    {
        [field: SerializeField] public RenderMode renderMode { get; set; }
        [field: SerializeField] public Camera worldCamera { get; set; }
        [field: SerializeField] public int sortingLayerID { get; set; }
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    /// <summary>An orthographic camera looking down z; the screen is Screen.width × Screen.height pixels.</summary>
    public class Camera : Behaviour
    {
        [field: SerializeField] public bool orthographic { get; set; } = true;
        [field: SerializeField] public float orthographicSize { get; set; } = 5f;
        public float aspect => (float)Screen.width / Screen.height;
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;

        public static Camera main => Stubs.Engine.AllObjects.Where(g => g.activeInHierarchy && g.CompareTag("MainCamera"))
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        /// <summary>
        /// Camera rotation and the orthographic flag are ignored here, so every camera maps points
        /// as an unrotated orthographic one.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3(c.x + (p.x - 0.5f) * 2f * orthographicSize * aspect, c.y + (p.y - 0.5f) * 2f * orthographicSize, p.z + c.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var c = transform.position;
            return new Vector3((p.x - c.x) / (2f * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z - c.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(new Vector3(p.x / pixelWidth, p.y / pixelHeight, p.z));
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var v = WorldToViewportPoint(p);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public Material material { get; set; }
    }

    public class Image : Graphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
        [field: SerializeField] public float fillAmount { get; set; } = 1f;
        [field: SerializeField] public float pixelsPerUnitMultiplier { get; set; } = 1f;
    }

    public class RawImage : Graphic
    {
        [field: SerializeField] public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
    }

    public class Selectable : Behaviour
    {
        [field: SerializeField] public bool interactable { get; set; } = true;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [field: SerializeField] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public void OnPointerClick(PointerEventData eventData) => Press();
        public void OnSubmit(BaseEventData eventData) => Press();

        private void Press()
        {
            // Unity's interactable check also honours parent CanvasGroups, which this ignores.
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }
    }

    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

        [field: SerializeField] public ScaleMode uiScaleMode { get; set; }
        [field: SerializeField] public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        [field: SerializeField] public float referencePixelsPerUnit { get; set; } = 100;
        [field: SerializeField] public float matchWidthOrHeight { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }

    public class BaseEventData
    {
        private readonly EventSystem _system;
        public BaseEventData(EventSystem eventSystem) { _system = eventSystem; }

        /// <summary>Setting it changes the EventSystem's selection.</summary>
        public GameObject selectedObject
        {
            get => _system.currentSelectedGameObject;
            set => _system.SetSelectedGameObject(value);
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public GameObject pointerEnter { get; set; }
    }

    /// <summary>
    /// Keeps the selected object and sends the pointer and submit events that the host's devices
    /// produce (Pointer, Click, Submit) to the handler components of their target.
    /// </summary>
    public class EventSystem : Behaviour
    {
        private GameObject _selected;
        private GameObject _hovered;
        private bool _selecting;

        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject => _selected ? _selected : null;

        public void SetSelectedGameObject(GameObject selected)
        {
            // A call made during another selection returns silently here, where Unity also logs an
            // error.
            if (_selecting || currentSelectedGameObject == selected) return;
            _selecting = true;
            var data = new BaseEventData(this);
            var old = currentSelectedGameObject;
            // The new object is stored before OnDeselect runs, so deselect handlers already see it
            // as current, while Unity changes the selection between the deselect and select calls.
            _selected = selected;
            if (old) Execute<IDeselectHandler>(old, h => h.OnDeselect(data));
            if (selected) Execute<ISelectHandler>(selected, h => h.OnSelect(data));
            _selecting = false;
        }

        /// <summary>The pointer moves onto target (or off everything, with null).</summary>
        public void Pointer(GameObject target)
        {
            if (_hovered == target) return;
            var data = new PointerEventData(this) { pointerEnter = target };
            if (_hovered) Execute<IPointerExitHandler>(_hovered, h => h.OnPointerExit(data));
            _hovered = target;
            if (target) Execute<IPointerEnterHandler>(target, h => h.OnPointerEnter(data));
        }

        /// <summary>The pointer moves onto target and clicks it.</summary>
        public void Click(GameObject target)
        {
            Pointer(target);
            var data = new PointerEventData(this) { pointerEnter = target };
            Execute<IPointerClickHandler>(target, h => h.OnPointerClick(data));
        }

        /// <summary>The submit control, on the selected object.</summary>
        public void Submit()
        {
            if (!currentSelectedGameObject) return;
            var data = new BaseEventData(this);
            Execute<ISubmitHandler>(currentSelectedGameObject, h => h.OnSubmit(data));
        }

        /// <summary>Collects the active handlers first, then calls them all, as Unity's ExecuteEvents does.</summary>
        private static void Execute<T>(GameObject target, Action<T> call)
        {
            if (!target.activeInHierarchy) return;
            foreach (var handler in target.GetComponents<T>().Where(h => h is not Behaviour b || b.isActiveAndEnabled).ToList())
                call(handler);
        }

        private void OnEnable() => current ??= this;
        /// <summary>
        /// When the current one is disabled, current becomes null even if another EventSystem is
        /// enabled, while Unity passes current to the next enabled one.
        /// </summary>
        private void OnDisable() { if (current == this) current = null; }
    }
}
