/*
 * Flies the object with mouse or analog look and axis-driven movement, setting the Rigidbody's
 * velocity directly every frame. Input only counts while LevelHandler enables the player and
 * neither the script editor nor a test module is open; otherwise the body is held still.
 */
using UnityEngine;

public class FreeCam : MonoBehaviour
{
    Rigidbody rb;
    [SerializeField] private float lookSensitivity = 5;
    [SerializeField] private float speed = 30;
    [SerializeField] private bool freeFly = true;
    private float rotationX, rotationY;


    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    // Looking carries on from the rotation the object has when enabled, e.g. one taken from the last rig.
    private void OnEnable()
    {
        rotationX = transform.localEulerAngles.y;
        // DeltaAngle maps 350 to -10, so this gives 10; the sign is flipped because pitch is
        // applied about Vector3.left.
        rotationY = -Mathf.DeltaAngle(0f, transform.localEulerAngles.x);
    }


    private void Update()
    {
        if(LevelHandler.EnablePlayer && LevelHandler.ScriptEditorOpen == false && LevelHandler.InTestModule == false)
        {
            rotationX += Input.GetAxis("Mouse X") * lookSensitivity;
            rotationY += Input.GetAxis("Mouse Y") * lookSensitivity;

            rotationX += Input.GetAxis("Analog X") * .2f * lookSensitivity;
            rotationY += Input.GetAxis("Analog Y") * .1f * lookSensitivity;

            rotationY = Mathf.Clamp(rotationY, -90f, 90f);

            transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
            transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);

            // Velocity is rebuilt from zero every frame, so the body stops as soon as input is
            // released.
            rb.velocity = Vector3.zero;
            rb.velocity += transform.forward * Input.GetAxis("Vertical") * speed;
            rb.velocity += transform.right * Input.GetAxis("Horizontal") * speed;

            if(freeFly == false)
            {
                Vector3 velo = rb.velocity;
                // Walking mode replaces vertical speed with a constant fall at gravity's y value,
                // without acceleration.
                velo.y = Physics.gravity.y;
                rb.velocity = velo;
            }
        }
        else
        {
            rb.velocity = Vector3.zero;
        }
    }

    public void setFly(bool _tf)
    {
        freeFly = _tf;
    }
}
