/*
 * Drives a splineMove tween by hand: Start launches and pauses the tween, and the arrow keys then
 * scrub its position. The animator's Speed parameter follows the movement, and LateUpdate turns
 * the model around while moving left.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using DG.Tweening;
using SWS;
using Siccity.GLTFUtility;

public class PathInputDemo : MonoBehaviour
{
    public float speedMultiplier = 10.0f;
    public float progress;

    private splineMove move;
    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
        move = GetComponent<splineMove>();

        //Pause the movement at start,
        //so we control the speed by our own
        move.StartMove();
        move.Pause(0);

        //progress represents the duration of the tween
        progress = 0;
    }

    void Update()
    {
        // With the default 10, mult is 0.1, so progress moves by deltaTime × 10 × 0.1, i.e. one
        // second of tween per real second.
        float mult = speedMultiplier / 100;

        float duration = move.tween.Duration(true);

        if (Input.GetKey("right"))
        {
            progress += Time.deltaTime * 10f * mult;
            // Progress stays within 0 and the full tween duration, so holding a key past either
            // end does nothing.
            progress = Mathf.Clamp(progress, 0, duration);
            move.tween.fullPosition = progress;
        }
        if (Input.GetKey("left"))
        {
            progress -= Time.deltaTime * 10f * mult;
            progress = Mathf.Clamp(progress, 0, duration);
            move.tween.fullPosition = progress;
        }
        if (Input.GetKey("right") || Input.GetKey("left"))
        {
            // At either end of the path Speed falls through to 0, so the walk animation stops even
            // while the key is held.
            if (progress != 0 && progress != duration)
            {
                animator.SetFloat("Speed", move.speed);
                return;
            }
        }
        animator.SetFloat("Speed", 0);

    }

    //Rotate model 180 degree when going backwards
    void LateUpdate()
    {
        if (Input.GetKey("left"))
        {
            Vector3 res = transform.localEulerAngles;
            res.y += 180;
            transform.localEulerAngles = res;
        }
    }
}
