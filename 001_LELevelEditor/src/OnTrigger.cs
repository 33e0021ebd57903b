/*
 * While a collider on layer 9 stays in this trigger, time is accumulated, and every ticTime
 * seconds a random amount is shown as floating text. The amount gets a plus sign if heal is set
 * and a minus sign if damage is set, or both labels if both are set.
 */
using UnityEngine;

public class OnTrigger : MonoBehaviour
{
    [SerializeField] private int value;
    [SerializeField] private float ticTime = 0.25f;
    [SerializeField] private bool heal, damage;

    float timer;
    private const int playerLayer = 9;

    private void OnTriggerStay(Collider other)
    {
        if(other.gameObject.layer == playerLayer)
        {
            Transform hitTransform = other.transform;

            // One timer serves every qualifying collider, and only their stay calls advance it.
            // With ticTime 0.25, a tick fires on the first call after 0.25 s has built up.
            if(timer < ticTime)
            {
                timer += Time.deltaTime;
                return;
            }

            // The upper bound is excluded, so amounts run from 0 to value-1. They are only
            // displayed here and change no health.
            int tmpValue = Random.Range(0, value);

            if (heal)
            {
                FloatingText.instance.InitializeScriptableText(0,
                                                                hitTransform.position,
                                                                "+" + tmpValue.ToString());
            }
            if (damage)
            {
                FloatingText.instance.InitializeScriptableText(4,
                                                                hitTransform.position,
                                                                "-" + tmpValue.ToString());
            }

            timer = 0;
            
            
        }
      
    }
}
