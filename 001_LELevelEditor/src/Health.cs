/*
 * Tracks hit points that start at maxHealth. When DecreaseHealth brings them to zero or below, it
 * triggers the Explosion on the same object and then deactivates the object.
 */
using UnityEngine;

public class Health : MonoBehaviour
{
    [SerializeField] private float maxHealth, currentHealth;

    Explosion explosion;
    void Start()
    {
        explosion = GetComponent<Explosion>();
        currentHealth = maxHealth;
    }

    public void IncreaseHealth(float value)
    {
        currentHealth += value;
    }

    public void DecreaseHealth(float value)
    {
        currentHealth -= value;
        if(currentHealth <= 0f)
        {
            Die();
        }
    }

    void Die()
    {
        explosion.Boom();
        gameObject.SetActive(false);
    }

}
