// Stand-in for UnityEngine.EventSystems (Unity uGUI event system), headless: the selected object and which pointers are over UI are plain state.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;
        private readonly Dictionary<int, GameObject> m_PointerOver = new Dictionary<int, GameObject>();

        // The scene's EventSystem; one is made when the scene holds none.
        public static EventSystem current
        {
            get
            {
                if (s_Current == null)
                {
                    s_Current = (EventSystem)new GameObject("EventSystem").AddComponent(typeof(EventSystem));
                }
                return s_Current;
            }
            set { s_Current = value; }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        // What the input module records each frame: the UI object under a pointer (null: none).
        // Pointer -1 is the mouse, as in Unity; touches use their fingerId.
        public void SetPointerOver(int pointerId, GameObject target)
        {
            m_PointerOver[pointerId] = target;
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            GameObject target;
            return m_PointerOver.TryGetValue(pointerId, out target) && target != null && target.activeInHierarchy;
        }

        protected virtual void Awake()
        {
            if (s_Current == null)
            {
                s_Current = this;
            }
        }
    }
}
