/*
 * Keeps this object behind and above a target, positioned by the target's yaw. Each LateUpdate
 * measures the current horizontal distance and height gap to the target. When the yaws already
 * match, it snaps to the exact offset. Otherwise it eases yaw, distance and height toward their
 * wanted values. Start records the initial pose, which restart puts back.
 */
using UnityEngine;

[AddComponentMenu("General/Smooth Follow")]
public class SmoothFollow : MonoBehaviour
{
    public float distance;
    public float height;

    public float heightDamping;

    public float rotationDamping;
    Transform d_target;

    public Transform target
    {
        get { return d_target; }
        set
        {
            d_target = value;
            if (d_target)
            {
                // Seeding the last position means the first LateUpdate measures from the real
                // target rather than from the origin.
                d_lastTarPos = d_target.position;
            }
        }
    }
    Vector3 d_lastTarPos;
    Vector3 d_bakPos;
    Quaternion d_bakRtt;
    Transform myTransform;
    // Use this for initialization
    void Start()
    {
        // restart relies on the pose saved here, so Start must have run first.
        myTransform = transform;
        d_bakPos = myTransform.position;
        d_bakRtt = myTransform.rotation;
    }

    public void restart()
    {
        myTransform.position = d_bakPos;
        myTransform.rotation = d_bakRtt;
    }

    void LateUpdate()
    {
        if (!d_target)
            return;

        // A horizontal distance, found by flattening the previous target position to this object's
        // height.
        float curDistance = Vector3.Distance(myTransform.position, new Vector3(d_lastTarPos.x, myTransform.position.y, d_lastTarPos.z));
        float curHeight = Mathf.Abs(myTransform.position.y - d_target.position.y);
        d_lastTarPos = d_target.position;

        // Yaws within 0.01 degrees count as aligned, and the follower snaps to the exact offset.
        if (Mathf.Abs(myTransform.eulerAngles.y - d_target.eulerAngles.y) < 0.01f)
        {
            // With height 5, distance 10 and yaw 90, the offset (0, 5, -10) rotates to (-10, 5,
            // 0), which puts the follower 10 units along -x.
            Vector3 cPos = new Vector3(0.0f, height, -distance);
            Quaternion rtt = Quaternion.Euler(0, d_target.eulerAngles.y, 0);
            cPos = rtt * cPos;
            myTransform.rotation = Quaternion.Euler(myTransform.eulerAngles.x, d_target.eulerAngles.y, d_target.eulerAngles.z);
            myTransform.position = (d_lastTarPos + cPos);
        }
        else
        {
            // damping × deltaTime is the lerp fraction. With rotationDamping 3 at 60 fps it is
            // 0.05, so each frame covers 5% of the remaining angle.
            float wantedRotationAngle = Mathf.LerpAngle(myTransform.eulerAngles.y, d_target.eulerAngles.y, rotationDamping * Time.deltaTime);
            curDistance = Mathf.Lerp(curDistance, distance, heightDamping * Time.deltaTime);
            curHeight = Mathf.Lerp(curHeight, height, heightDamping * Time.deltaTime);

            Vector3 cPos = new Vector3(0.0f, curHeight, -curDistance);
            Quaternion rtt = Quaternion.Euler(0, wantedRotationAngle, 0);
            cPos = rtt * cPos;

            // Keeps its own pitch but copies the target's roll.
            myTransform.rotation = Quaternion.Euler(myTransform.eulerAngles.x, wantedRotationAngle, d_target.eulerAngles.z);
            myTransform.position = (d_lastTarPos + cPos);
        }
    }
}
