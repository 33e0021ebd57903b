/*
 * Raises disableEvent every time this component or its object is disabled, which includes just
 * before destruction.
 */
using UnityEngine;
using UnityEngine.Events;

public class DisableDo : MonoBehaviour
{
    public UnityEvent disableEvent;
    private void OnDisable()
    {
        disableEvent.Invoke();
    }
}
