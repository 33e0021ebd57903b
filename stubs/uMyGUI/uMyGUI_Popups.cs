// Replacement for LapinerTools uMyGUI popups: a manager holding named popups that keep their shown state, text and buttons.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LapinerTools.uMyGUI
{
    public class uMyGUI_Popup : MonoBehaviour
    {
        public bool IsShown { get; private set; }
        public virtual void Show() { IsShown = true; }
        public virtual void Hide() { IsShown = false; }
    }

    public class uMyGUI_PopupText : uMyGUI_Popup
    {
        public string Title { get; private set; } = "";
        public string Body { get; private set; } = "";
        public readonly Dictionary<string, Action> Buttons = new Dictionary<string, Action>();

        public uMyGUI_PopupText SetText(string title, string body)
        {
            Title = title ?? ""; Body = body ?? "";
            return this;
        }

        public uMyGUI_PopupText ShowButton(string name, Action onClick = null)
        {
            Buttons[name] = onClick;
            return this;
        }

        public override void Hide()
        {
            base.Hide();
            Buttons.Clear();
        }
    }

    public class uMyGUI_PopupManager : MonoBehaviour
    {
        static uMyGUI_PopupManager s_instance;
        readonly Dictionary<string, uMyGUI_Popup> popups = new Dictionary<string, uMyGUI_Popup>();

        public static uMyGUI_PopupManager Instance
        {
            get { return s_instance != null ? s_instance : (s_instance = FindObjectOfType<uMyGUI_PopupManager>()); }
        }

        void Awake() { s_instance = this; }
        void OnDestroy() { if (s_instance == this) s_instance = null; }

        // Extra member (the scene's inspector wiring in the original): makes a popup reachable by name.
        public void Register(string name, uMyGUI_Popup popup) { popups[name] = popup; }

        public uMyGUI_Popup ShowPopup(string name)
        {
            if (!popups.TryGetValue(name, out uMyGUI_Popup popup) || popup == null)
            {
                Debug.LogError("uMyGUI_PopupManager: no popup named '" + name + "'");
                return null;
            }
            popup.Show();
            return popup;
        }

        public void HidePopup(string name)
        {
            if (popups.TryGetValue(name, out uMyGUI_Popup popup) && popup != null) popup.Hide();
        }
    }
}
