// Stand-in for the Unity engine: the EventSystem's pointer data, handler interfaces and raycasts
// against the active graphics under a screen point, topmost first.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Imitates pointer data, handler interfaces and a raycast over active graphics for pointer
    /// tests.
    /// </summary>
    public class UIBehaviour : MonoBehaviour
    {
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem system;

        /// <summary>
        /// Unity's current stays null until an EventSystem exists; this stub creates one on first
        /// read.
        /// </summary>
        public static EventSystem current
        {
            get
            {
                if (system == null)
                {
                    system = new GameObject("EventSystem").AddComponent<EventSystem>();
                }
                return system;
            }
        }

        /// <summary>
        /// Needs no Canvas or raycaster, unlike Unity, which asks each registered raycaster: every
        /// active Graphic's rectangle is tested, later in hierarchy first.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            List<GameObject> drawn = new List<GameObject>();
            foreach (GameObject root in GameObject.all.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
            {
                Collect(root, drawn);
            }
            for (int i = drawn.Count - 1; i >= 0; i--)
            {
                Graphic graphic = drawn[i].GetComponent<Graphic>();
                if (graphic.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, eventData.position))
                {
                    raycastResults.Add(new RaycastResult { gameObject = drawn[i] });
                }
            }
        }

        static void Collect(GameObject gameObject, List<GameObject> drawn)
        {
            if (gameObject.GetComponent<Graphic>() != null)
            {
                drawn.Add(gameObject);
            }
            foreach (Transform child in gameObject.transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    Collect(child.gameObject, drawn);
                }
            }
        }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
