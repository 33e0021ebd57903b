/*
 * On each left mouse press, fires a laser from laserStartPoint along this object's forward axis
 * and shows it for one frame with the LineRenderer that Start prepares with two points and hides.
 * A hit deals random or fixed damage to any Health on the hit object and shows the amount as
 * floating text. A miss draws the beam to full range and shows a miss label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Attack : MonoBehaviour
{
    [SerializeField] Transform laserStartPoint;
    LineRenderer lr;
    RaycastHit hit;
    public LayerMask layerMask;

    void Start()
    {
        lr = GetComponent<LineRenderer>();
        lr.positionCount = 2;
        lr.enabled = false;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            StartCoroutine(StartLaser());
        }
    }

    IEnumerator StartLaser()
    {
        lr.enabled = true;
        AudioManager.instance.PlayClip(2, transform.position);

        lr.SetPosition(0, laserStartPoint.position);
        Ray ray = new Ray(laserStartPoint.position, transform.forward);

        // The ray reaches 50 units and only tests layers in layerMask; the miss branch uses the
        // same 50 to draw the beam's end.
        if (Physics.Raycast(ray, out hit, 50, layerMask))
        {
            if(hit.transform != null)
            {
                Health health = hit.transform.GetComponent<Health>();

                lr.SetPosition(1, hit.point);
                // The int overload of Random.Range excludes its upper bound, so this picks 0, 1 or
                // 2: two in three shots take random damage and one in three takes the fixed 10000.
                if (Random.Range(0, 3) != 1)
                {

                    // With int arguments this returns 100 to 1999, which is then stored as a
                    // float.
                    float damage = Random.Range(100, 2000);

                    FloatingText.instance.InitializeScriptableText(1, hit.point, damage.ToString());
                    if (health != null)
                    {
                        health.DecreaseHealth(damage);
                    }
                }
                else
                {
                    
                    FloatingText.instance.InitializeScriptableText(2, hit.point, "10000");
                    if (health != null)
                    {
                        health.DecreaseHealth(10000);
                    }

                }

            }

        }
        else
        {
            lr.SetPosition(1, ray.GetPoint(50));
            FloatingText.instance.InitializeScriptableText(3, transform.position, "miss");
        }

        // Waiting one frame keeps the beam visible for a single rendered frame before it is
        // hidden.
        yield return null;
        lr.enabled = false;
    }
}
