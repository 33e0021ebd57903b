/*
 * Boom plays a sound and a two-second effect at this position, then pushes away every rigidbody
 * whose collider lies within 15 units. Each pushed rigidbody gets a random number shown as
 * floating text.
 */
using UnityEngine;

public class Explosion : MonoBehaviour
{
    [SerializeField] GameObject explosionEffect;
    [SerializeField] LayerMask layerMask;
    [SerializeField] AudioClip explosionClip;

    public void Boom()
    {
        StartExplosion();
    }

    void StartExplosion()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, 15);

        AudioManager.instance.PlayClip(1,transform.position);

        GameObject tmp = Instantiate(explosionEffect);
        tmp.transform.position = transform.position;
        Destroy(tmp, 2);


        for (int i = 0; i < cols.Length; i++)
        {
            Rigidbody rb = cols[i].GetComponent<Rigidbody>();
            if (rb != null)
            {
                FloatingText.instance.InitializeScriptableText(1, rb.transform.position,
                                                                Random.Range(100, 5000).ToString());

                // With Impulse the speed change is force divided by mass, so scaling by mass gives
                // every body the same push of up to 20, less with distance over a 25-unit radius.
                // The 10 adds lift.
                rb.AddExplosionForce(20 * rb.mass, transform.position, 25, 10, ForceMode.Impulse);
            }    
        }
    }
}
