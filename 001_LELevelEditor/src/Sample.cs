/*
 * Connects UI controls to transform gizmos acting on Target. The dropdown picks move, scale or
 * rotate, and the toggle turns snapping on or off for all three types while showing or hiding the
 * snap panel. The input field edits the snap precision of the active type. SetGizmos hides the
 * previous gizmo, fetches the chosen one from the gizmo manager, places it on Target and shows it.
 * Each gizmo's event handler is hooked once and applies its deltas to Target.
 */
using UnityEngine;
using Wing.Gizmos;
using Wing.Utils;
using UnityEngine.UI;

public class Sample : MonoBehaviour
{
    public GameObject Target;
    private GameObject mCurrentGizmos;

    public Dropdown GizmosTypes;
    public Toggle SpanToggle;
    public InputField Precision;
    public GameObject SnapPanel;

    private EGizmosType mGizmosType;

    private void Start()
    {
        // The default type and snapping-off state are applied before listeners are added, so these
        // first calls do not raise the UI handlers.
        onTypeChanged((int)mGizmosType);
        onSnapEnableChanged(false);
        GizmosTypes.onValueChanged.AddListener(onTypeChanged);
        SpanToggle.onValueChanged.AddListener(onSnapEnableChanged);
        Precision.onValueChanged.AddListener(onPrecisionChanged);
    }


    #region UnityEvents
    private void onTypeChanged(int id)
    {
        // The dropdown index is cast straight to the enum, so the option order must match
        // EGizmosType.
        mGizmosType = (EGizmosType)id;
        SetGizmos(mGizmosType);

        switch (mGizmosType)
        {
            case EGizmosType.Move:
                // Setting the field's text raises its onValueChanged, so onPrecisionChanged writes
                // the same value back to the new type, which is already stored in mGizmosType.
                Precision.text = NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Move).Precision.ToString();
                break;
            case EGizmosType.Scale:
                Precision.text = NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Scale).Precision.ToString();
                break;
            case EGizmosType.Rotate:
                Precision.text = NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Rotate).Precision.ToString();
                break;
            default:
                break;
        }
    }

    private void onPrecisionChanged(string value)
    {
        float val = 0f;
        // Text that does not parse, such as an empty field or a lone minus sign, is ignored and
        // the previous precision stays.
        if (float.TryParse(value, out val))
        {
            switch (mGizmosType)
            {
                case EGizmosType.Move:
                    NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Move).Precision = val;
                    break;
                case EGizmosType.Scale:
                    NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Scale).Precision = val;
                    break;
                case EGizmosType.Rotate:
                    NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Rotate).Precision = val;
                    break;
                default:
                    break;
            }
        }
    }

    private void onSnapEnableChanged(bool value)
    {
        NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Move).Enable = value;
        NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Scale).Enable = value;
        NormalSingleton<SnapFactory>.Instance.Get(ESnapType.Rotate).Enable = value;
        SnapPanel.SetActive(value);
    }
    #endregion

    private void Update()
    {
        
    }

    private void SetGizmos(EGizmosType gtype)
    {
        if (mCurrentGizmos != null)
        {
            mCurrentGizmos.SetActive(false);
        }
        // If gtype matches no case, mCurrentGizmos still holds the previous gizmo, and that gizmo
        // is shown again below.
        switch (gtype)
        {
            case EGizmosType.Move:
                mCurrentGizmos = SetMove();
                break;
            case EGizmosType.Scale:
                mCurrentGizmos = SetScale();
                break;
            case EGizmosType.Rotate:
                mCurrentGizmos = SetRotate();
                break;

        }
        if(mCurrentGizmos != null)
        {
            // The gizmo is placed on Target and takes its local rotation, so its axes line up with
            // Target's.
            mCurrentGizmos.transform.position = Target.transform.position;
            mCurrentGizmos.transform.localRotation = Target.transform.localRotation;
            mCurrentGizmos.SetActive(true);
        }
    }

    /// <summary>
    /// The subscription happens only on the first selection; subscribing again to the same gizmo
    /// would apply each delta twice.
    /// </summary>
    private bool mMoveInitialed = false;
    private GameObject SetMove()
    {
        var move = MonoSingleton<GizmosManager>.Instance.GetSingleMove();
        if (!mMoveInitialed)
        {
            move.OnMove += (float dx, float dy, float dz) =>
            {
                // Translate defaults to local space, so the deltas move Target along its own axes.
                Target.transform.Translate(dx, dy, dz);
            };
            mMoveInitialed = true;
        }
        return move.gameObject;
    }

    private bool mScaleInitialed = false;
    private GameObject SetScale()
    {
        var scale = MonoSingleton<GizmosManager>.Instance.GetSingleScale();
        if (!mScaleInitialed)
        {
            scale.OnScale += (float dx, float dy, float dz) =>
            {
                // Scale deltas are added, not multiplied. For example, scale 1 with dx 0.5 becomes
                // 1.5.
                Target.transform.localScale += new Vector3(dx, dy, dz);
            };
            mScaleInitialed = true;
        }
        return scale.gameObject;
    }

    private bool mRotateInitialed = false;
    private GameObject SetRotate()
    {
        var rotate = MonoSingleton<GizmosManager>.Instance.GetSingleRotate();
        // Free rotation is set on every selection, unlike the handler, which is attached only
        // once.
        rotate.EnableFreeRotate = true;
        if (!mRotateInitialed)
        {
            rotate.OnRotate += (float dx, float dy, float dz) =>
            {
                // The deltas are applied as Euler angles in Target's local space.
                Target.transform.Rotate(new Vector3(dx, dy, dz));
            };
            mRotateInitialed = true;
        }
        return rotate.gameObject;
    }
}
