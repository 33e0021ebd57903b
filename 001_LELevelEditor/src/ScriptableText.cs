using UnityEngine;

/// <summary>
/// The look and motion of one floating text type (heal, damage, critical, miss...). A
/// ScriptableTextTypeList holds one per type index; FloatingTextComponent reads the fields.
/// </summary>
[CreateAssetMenu(menuName = "ScriptableText / new Text Type")]
public class ScriptableText : ScriptableObject
{
    public string textTypeName = "";

    [Header("Outline")]
    public bool useOutline;
    public Color outlineColor = Color.black;
    public Vector2 outlineEffectDistance = new Vector2(1, -1);

    [Header("Text")]
    public Font _font;
    public int _fontSize = 30;
    // Added to _fontSize to give the size that _fontSizeAnimation grows toward. 0 keeps the size.
    public float _increaseAmount = 10;
    // Read by seconds elapsed, so key times past 1 are never reached.
    public Gradient _colorGradient = new Gradient();

    [Header("Icon")]
    public bool _useIcon;
    public Vector3 _iconPosition = Vector3.zero;
    public Vector2 _iconSize = new Vector2(32, 32);
    public Sprite _Icon;

    // All three curves are read by seconds elapsed. The animation lasts until the later of the
    // last keys of X and Y, so each curve needs at least one key.
    [Header("Animation")]
    public AnimationCurve _fontSizeAnimation = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public AnimationCurve _animCurveX = AnimationCurve.Linear(0, 0, 1, 0);
    public AnimationCurve _animCurveY = AnimationCurve.EaseInOut(0, 0, 1, 1);
    // Moved distance, in screen pixels, when a curve reaches 1.
    public Vector2 _animationDirection = new Vector2(0, 100);

    // On screen, the text stays at _screenPosition instead of following its world point.
    [Header("Placement")]
    public bool _onScreen;
    public Vector3 _screenPosition = Vector3.zero;
}
