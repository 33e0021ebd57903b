/*
 * Animates one floating label, optionally with an icon. Initialize copies the text, font, outline,
 * icon, size curve, color gradient and motion curves from a ScriptableText, then starts a
 * coroutine. Each frame the coroutine evaluates the curves at the elapsed time, pins the object to
 * the screen point of a world position or to a fixed screen position, and offsets the text along
 * animationDirection. When the longest curve ends, the label is hidden and reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FloatingTextComponent : MonoBehaviour
{
    [SerializeField] private Text text;
    [SerializeField] private Image icon;
    [SerializeField] private TextMesh textMesh;
    private RectTransform rectTransform;

    private float targetFontSize, fontSize;
    private Vector3 startPosition;
    
    private AnimationCurve animCurveX, animCurveY, fontSizeAnimCurve;

    private float animDuration;
    private Gradient colorGradient;
    private Outline outline;

    Camera cam;
    private Vector2 animationDirection;
    bool onScreen;
    /// <summary>
    /// Missing references are filled from children. Because this runs on each enable, the lookups
    /// happen before Initialize uses them.
    /// </summary>
    private void OnEnable()
    {
        if (text == null) { text = GetComponentInChildren<Text>(); }
        if (icon == null) { icon = GetComponentInChildren<Image>(); }
        if (textMesh == null) { textMesh = GetComponentInChildren<TextMesh>(); }
        if (outline == null) { outline = GetComponentInChildren<Outline>(); }
        if (rectTransform == null) { rectTransform = GetComponent<RectTransform>(); }
        
    }

    public void Initialize(ScriptableText sct, Vector3 pos, string sctText, Camera targetCam)
    {
        if (sct.useOutline)
        {
            outline.enabled = sct.useOutline;
            outline.effectColor = sct.outlineColor;
            outline.effectDistance = sct.outlineEffectDistance;
        }
        else
        {
            outline.enabled = sct.useOutline;
        }

        cam = targetCam;

        //text change
        text.font = sct._font;


        if (sct._useIcon)
        {
            icon.enabled = true;

            var iconRect = icon.rectTransform;
            iconRect.localPosition = sct._iconPosition;
            iconRect.sizeDelta = sct._iconSize;

            icon.sprite = sct._Icon;

        }

        fontSize = sct._fontSize;
        // The target is the base size plus the increase. For example, size 20 with increase 10
        // animates between 20 and 30.
        targetFontSize = sct._increaseAmount + sct._fontSize;
        text.fontSize = sct._fontSize;
        colorGradient = sct._colorGradient;
        fontSizeAnimCurve = sct._fontSizeAnimation;
        animCurveX = sct._animCurveX;
        animCurveY = sct._animCurveY;
        // The duration is the later of the two curves' last key times. For example, X ending at
        // 1.0 and Y at 1.5 gives 1.5 seconds.
        animDuration = sct._animCurveX.keys[sct._animCurveX.length - 1].time >= sct._animCurveY.keys[sct._animCurveY.length - 1].time ?
                        sct._animCurveX.keys[sct._animCurveX.length - 1].time : sct._animCurveY.keys[sct._animCurveY.length - 1].time;

        onScreen = sct._onScreen;

        // Off-screen text follows world point pos. On-screen text uses the asset's fixed screen
        // position and ignores pos.
        startPosition = onScreen == false ? pos : sct._screenPosition;
        
        animationDirection = sct._animationDirection;

        text.text = sctText ;
        if(textMesh != null)
        {
            textMesh.text = sctText;
        }
        gameObject.SetActive(true);

        StartCoroutine(AnimateTextComponent());
    }
    
    IEnumerator AnimateTextComponent()
    {
        float timer = 0;
        float x = 0, y = 0;
        float rectX, rectY;
        
        // The curve value used as the lerp factor.
        float sizeCurveValue = 0;

        float animationTime = animDuration;
        Color tempColor = icon.color;
        while (timer < animationTime)
        {
            x = animCurveX.Evaluate(timer);
            y = animCurveY.Evaluate(timer);
            // The size animation is skipped only when the computed target size is 0.
            if (targetFontSize != 0)
            {
                sizeCurveValue = fontSizeAnimCurve.Evaluate(timer);
                text.fontSize = (int)Mathf.Lerp(fontSize, targetFontSize, sizeCurveValue);
            }
            text.color = colorGradient.Evaluate(timer);

            // The icon keeps its own RGB but takes the text's alpha, so both fade together.
            tempColor.a = text.color.a;
            icon.color = tempColor;


            // A screen point's z is depth in front of the camera, so a negative z means the
            // tracked point is behind it and the label is hidden.
            bool behindCam = rectTransform.position.z < 0;

            gameObject.SetActive(!behindCam);

            // Projecting every frame keeps the label over its world point while the camera moves.
            transform.position = onScreen == false ? cam.WorldToScreenPoint(startPosition) : startPosition;
            // The curve values act as factors along animationDirection, clamped to 0..1 by Lerp.
            // For example, direction (0, 100) with y at 0.5 raises the text 50 units.
            rectX = Mathf.Lerp(0, animationDirection.x, x);
            rectY = Mathf.Lerp(0, animationDirection.y, y);
            text.rectTransform.localPosition = new Vector3(rectX, rectY, 0);
            text.enabled = true;


            timer += Time.deltaTime;
            yield return null;

        }

        // Resetting the offset and hiding the object leaves the component ready for its next
        // Initialize.
        text.enabled = false;
        text.transform.localPosition = Vector3.zero;
        gameObject.SetActive(false);

    }
}
