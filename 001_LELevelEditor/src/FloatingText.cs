using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows floating combat text. Each type index picks a ScriptableText from textTypeList, and the
/// label comes from a pool of FloatingTextComponents. A label is free again once it has hidden
/// itself.
/// </summary>
public class FloatingText : MonoBehaviour
{
    public static FloatingText instance;

    // Types used by the project: 0 heal, 1 damage, 2 critical, 3 miss, 4 damage tick.
    [SerializeField] private ScriptableTextTypeList textTypeList;
    // Labels are placed in screen pixels, so they live under a screen-space canvas. Without one
    // set here or above this object, a canvas is added to this object.
    [SerializeField] private Canvas canvas;

    private readonly List<FloatingTextComponent> pool = new List<FloatingTextComponent>();

    private void Awake()
    {
        instance = this;
        if (canvas == null) { canvas = GetComponentInParent<Canvas>(); }
        if (canvas == null)
        {
            canvas = gameObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
    }

    private void OnDestroy()
    {
        if (instance == this) { instance = null; }
    }

    public void InitializeScriptableText(int type, Vector3 worldPos, string text)
    {
        if (textTypeList == null || type < 0 || type >= textTypeList.listSize || textTypeList.scriptableText[type] == null)
        {
            Debug.LogWarning("FloatingText: no text type " + type);
            return;
        }
        ScriptableText sct = textTypeList.scriptableText[type];

        // World-placed text is converted to screen pixels by a camera every frame.
        Camera cam = Camera.main;
        if (cam == null) { cam = FindObjectOfType<Camera>(); }
        if (cam == null && !sct._onScreen)
        {
            Debug.LogWarning("FloatingText: no camera to place the text");
            return;
        }

        FloatingTextComponent label = GetFreeLabel();
        // A reused label may still show the icon of an earlier type. Initialize turns it on again
        // for types that use one.
        Image icon = label.GetComponentInChildren<Image>(true);
        if (icon != null) { icon.enabled = false; }
        label.Initialize(sct, worldPos, text, cam);
    }

    private FloatingTextComponent GetFreeLabel()
    {
        pool.RemoveAll(l => l == null);
        foreach (FloatingTextComponent l in pool)
        {
            if (!l.gameObject.activeSelf) { return l; }
        }
        FloatingTextComponent label = BuildLabel();
        label.gameObject.SetActive(false);
        pool.Add(label);
        return label;
    }

    // The children are made before the component, so its OnEnable finds the Text, Outline and
    // Image. Initialize needs these filled in before it first activates the label.
    private FloatingTextComponent BuildLabel()
    {
        GameObject root = new GameObject("FloatingText " + pool.Count, typeof(RectTransform));
        root.transform.SetParent(canvas.transform, false);

        GameObject textObj = new GameObject("Text", typeof(RectTransform));
        textObj.transform.SetParent(root.transform, false);
        Text label = textObj.AddComponent<Text>();
        label.alignment = TextAnchor.MiddleCenter;
        label.raycastTarget = false;
        label.enabled = false;
        Outline outline = textObj.AddComponent<Outline>();
        outline.enabled = false;

        GameObject iconObj = new GameObject("Icon", typeof(RectTransform));
        iconObj.transform.SetParent(root.transform, false);
        Image icon = iconObj.AddComponent<Image>();
        icon.raycastTarget = false;
        icon.enabled = false;

        return root.AddComponent<FloatingTextComponent>();
    }
}
