/*
 * Passes each trigger entry to its subscribers, along with this object's tag and the object that
 * entered. With no subscriber it does nothing.
 */
using UnityEngine;

[AddComponentMenu("General/Trigger Box")]
public class TriggerBox : MonoBehaviour
{
    public delegate void VoidDelegate(string tag, GameObject other);
    public VoidDelegate triggerSignals { get; set; }

    void OnTriggerEnter(Collider other)
    {
        if (triggerSignals != null)
        {
            triggerSignals(tag, other.gameObject);
        }
    }
}
