/*
 * Spins the object endlessly about its local X axis, adding rotation degrees every duration
 * seconds at constant speed.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using DG.Tweening;
using SWS;
using Siccity.GLTFUtility;

public class RotationHelper : MonoBehaviour
{
    public float duration = 0;
    public int rotation;

    private void Start()
    {
        transform.DORotate(new Vector3(rotation, 0, 0), duration, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
    }
}
