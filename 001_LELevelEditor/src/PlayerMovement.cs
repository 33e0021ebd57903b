using UnityEngine;

public class PlayerMovement : MonoBehaviour
{

    [SerializeField] private float speed = 5;
    [SerializeField] private float rotSpeed = 5;

    private Rigidbody rb;

    private float v, h;

    private Vector3 moveDir;

    /// <summary>
    /// A layer index compared with GameObject.layer.
    /// </summary>
    private int collisionSoundLayer = 8;

    private float xRot;
    void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    void Update()
    {
        // Input is read every frame and movement applied in FixedUpdate; the mouse turns the
        // player once per frame, as its delta is per frame.
        PlayerInput();
        PlayerRotation();
    }

    private void FixedUpdate()
    {
        Movement();
    }

    void Movement()
    {
        moveDir = new Vector3(h, 0, v);
        // Moves relative to facing. Input is not normalized, so diagonal speed is about 1.41 times
        // speed.
        rb.MovePosition(rb.position + transform.TransformDirection(moveDir) * speed * Time.fixedDeltaTime);

    }

    void PlayerInput()
    {
        v = Input.GetAxis("Vertical");
        h = Input.GetAxis("Horizontal");
    }

    void PlayerRotation()
    {
        // Yaw builds up without limit, and only horizontal mouse motion turns the player.
        xRot += Input.GetAxis("Mouse X") * rotSpeed;
        transform.rotation = Quaternion.Euler(0, xRot, 0);
 
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.layer == collisionSoundLayer)
        {
            AudioManager.instance.PlayClip(3, transform.position);
        }
    }
}
