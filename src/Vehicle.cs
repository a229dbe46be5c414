/*
 * Base for rideable drops. Subclasses call InitVehicle after InitDrop, which subscribes
 * OnVehicleTrigger to the "VehicleBox" child's TriggerBox and raises the model 50 units. The
 * OnAnimate hooks and DropVehicle are empty here for subclasses to override.
 */
using UnityEngine;

public class Vehicle : Drop
{
    public GameObject hintModel;
    public string vehicleName;
    protected GameObject vehicleBox;

    public virtual void OnAnimateDrive()
    {
    }

    public virtual void OnAnimateStart()
    {
    }

    public virtual void OnAnimateEnd()
    {
    }

    public virtual void OnAnimateHit()
    {
    }

    public virtual void OnAnimateDie()
    {
    }

    /// <summary>
    /// Marks the vehicle as magnetized without starting the pull, so magnets never move vehicles.
    /// </summary>
    protected override void CustomMagnet(GameObject go)
    {
        d_magneted = true;
    }
    public virtual void DropVehicle()
    { 
    
    }

    protected void InitVehicle()
    {
        // The search goes through all descendants; if no child is named "VehicleBox", only the
        // collect trigger can reach CustomVehicle.
        vehicleBox = GenericHelper.FindChildByName(gameObject, "VehicleBox", true);
        if (vehicleBox != null)
        {
            TriggerBox box = vehicleBox.GetComponent<TriggerBox>();
            if (box.triggerSignals == null)
            {
                box.triggerSignals = OnVehicleTrigger;
            }
            else
            {
                box.triggerSignals += OnVehicleTrigger;
            }
        }
        Vector3 localEndPos = m_model.transform.localPosition;
        // Raising the model 50 units keeps it above the lane until a later move brings it down.
        m_model.transform.localPosition = new Vector3(localEndPos.x, localEndPos.y + 50f, localEndPos.z);

        m_collectBox.SetActive(false);
    }

    private void OnVehicleTrigger(string tag, GameObject other)
    {
        if (tag == "Vehicle")
        {
            if (other != null)
            {
                CustomVehicle(other);
            }
        }
    }
}
