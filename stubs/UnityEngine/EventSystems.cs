// Stand-in for UnityEngine.EventSystems (Unity uGUI event system), headless: no pointer is ever over UI (uGUI raycasts are not simulated).
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_Current;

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

        public bool IsPointerOverGameObject(int pointerId)
        {
            return false;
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
