/*
 * Moves a Rigidbody character toward a point picked by a short left click, and drives its Animator
 * from the body's velocity. A click counts only when the button is released before cancelMoveTime
 * seconds, so a longer press sets no target. While a target exists, each frame turns the body
 * about Y only to face it and adds velocity toward it: runSpd beyond walkDist and walkSpd nearer.
 * Movement stops within 0.3 units measured on the horizontal plane. While LevelHandler disables
 * the player, the body is halted and the marker is hidden.
 */
using UnityEngine;

public class ClickNGo : MonoBehaviour
{
    [SerializeField] private float runSpd = 1f;
    [SerializeField] private float walkSpd = 0.5f;
    [SerializeField] private float walkDist = 2f;
    private Animator anim;
    private Rigidbody rb;

    private float moveSpd = 3f;
    private Vector3 targetPosition = new Vector3(0, 0, 0);
    private bool haveTarget = false;
    private Vector3 directionVector;

    [SerializeField] private Camera myCam;
    [SerializeField] private float cancelMoveTime = 0.15f;
    [SerializeField] private GameObject marker;

    private float clickTimer = 0;

    /// <summary>
    /// Without an Inspector camera, myCam is any Camera on this object; when there is none, the
    /// click path falls back to the MainCamera tag.
    /// </summary>
    private void Start()
    {
        if (myCam == null) myCam = GetComponent<Camera>();
        anim = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        if (marker != null)
        {
            marker.SetActive(false);
        }
    }

    private void Update()
    {
        //ANIMATION
        if (anim != null && rb != null)
        {
            Vector3 velo = rb.velocity;
            // Grounded goes false only when the body falls faster than 0.25 units per second, so
            // small downward drift still counts as grounded.
            if (velo.y < -0.25f)
            {
                anim.SetBool("Grounded", false);
            }
            else
            {
                anim.SetBool("Grounded", true);
            }
            if (haveTarget)
            {
                anim.SetFloat("Speed", velo.magnitude);
            }
            else
            {
                anim.SetFloat("Speed", 0);
            }
        }

        if (LevelHandler.EnablePlayer && !LevelHandler.ScriptEditorOpen && !LevelHandler.InTestModule)
        {
            // The release is checked before clickTimer is reset below. On the release frame the
            // timer therefore still holds how long the button was down: 0.1 s passes with the
            // default 0.15, and 0.2 s is ignored.
            if (Input.GetMouseButtonUp(0) && clickTimer < cancelMoveTime)
            {
                if (myCam == null)
                {
                    myCam = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
                }

                RaycastHit hit;
                if (Physics.Raycast(myCam.ScreenPointToRay(Input.mousePosition), out hit, 300))
                {
                    // Hits on objects tagged Gizmo never become targets; any other hit within 300
                    // units replaces the current target.
                    if (hit.transform.tag != "Gizmo")
                    {
                        haveTarget = true;
                        targetPosition = hit.point;
                    }
                }
            }
            //If mouse is held down...
            if (Input.GetMouseButton(0))
            {
                // The timer counts seconds held. It returns to zero on any frame the button is up.
                clickTimer += 1 * Time.deltaTime;
            }
            else
            {
                clickTimer = 0;
            }

            if (haveTarget)
            {
                //DISTANCE CHECK
                //Figure out our position and the target position
                Vector3 myPos = transform.position; myPos.y = 0;
                // Both points have Y set to zero, so height differences are ignored. From (0,5,0)
                // to a target at (0.2,0,0.1) the distance is about 0.22, which stops the
                // character.
                Vector3 targetHeightlessPos = targetPosition; targetHeightlessPos.y = 0;
                //Figure out the distance, we want to be within 0.3f of the target position before we stop
                float dist = Vector3.Distance(myPos, targetHeightlessPos);
                if (dist < 0.3f)
                {
                    haveTarget = false;
                    rb.velocity = Vector3.zero;
                    rb.angularVelocity = Vector3.zero;
                    // Sleeping stops the physics simulation on the body until a later force wakes
                    // it.
                    rb.Sleep();
                }
                else
                {
                    // With the defaults, a target 3 units away uses runSpd 1 and one 1.5 units
                    // away uses walkSpd 0.5.
                    if (dist > walkDist)
                    {
                        moveSpd = runSpd;
                    }
                    else
                    {
                        moveSpd = walkSpd;
                    }

                    // LookAt would also pitch and roll toward a lower or higher point, so the old
                    // X and Z angles are put back and only yaw changes.
                    Vector3 oldRot = transform.eulerAngles;
                    transform.LookAt(targetPosition);
                    transform.eulerAngles = new Vector3(oldRot.x, transform.eulerAngles.y, oldRot.z);
                    // VelocityChange adds moveSpd straight to the velocity each frame, ignoring
                    // the body's mass.
                    rb.AddForce(transform.forward.normalized * moveSpd, ForceMode.VelocityChange);
                }

                if (marker != null)
                {
                    marker.transform.position = targetPosition;
                    if (marker.activeInHierarchy == false)
                    {
                        marker.SetActive(true);
                    }
                }
            }
            else
            {
                if (marker != null)
                {
                    marker.SetActive(false);
                }
            }
        }
        else
        {
            // haveTarget is left as it is, so a pending move resumes once the player is enabled
            // again.
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
            rb.Sleep();
            if (marker != null)
            {
                marker.SetActive(false);
            }
        }
    }
}
