// Stand-in for Unity's UnityEngine.EventSystems: the current EventSystem with its selection, event data and handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_Systems = new List<EventSystem>();
        [System.NonSerialized] private GameObject m_Selected;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(s => s == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        internal static void ClearAll() { s_Systems.Clear(); }

        public bool alreadySelecting { get; private set; }

        protected virtual void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
        protected virtual void OnDisable() { s_Systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }

        // Sends OnDeselect to the previous selection's handlers and OnSelect to the new one's.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A selection requested while another is under way is ignored without a message in
            // this stub, whereas Unity's EventSystem logs an error and then returns.
            if (alreadySelecting || selected == m_Selected) return;
            alreadySelecting = true;
            try
            {
                if (m_Selected != null)
                    foreach (var h in m_Selected.GetComponents<MonoBehaviour>())
                        if (h is IDeselectHandler d && h.isActiveAndEnabled) d.OnDeselect(pointer);
                m_Selected = selected;
                if (selected != null)
                    foreach (var h in selected.GetComponents<MonoBehaviour>())
                        if (h is ISelectHandler s && h.isActiveAndEnabled) s.OnSelect(pointer);
            }
            finally { alreadySelecting = false; }
        }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public interface ISelectHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler { void OnDeselect(BaseEventData eventData); }
}
