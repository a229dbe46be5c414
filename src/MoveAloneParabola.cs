using UnityEngine;

/// <summary>
/// Moves the object along a vertical parabola in local z and y, then fires EndAction and removes
/// only this component.
/// </summary>
class MoveAloneParabola : MonoBehaviour
{

    private Vector3 startPos;
    private Vector3 endPos;

    private float totalTime = 1.0f;
    private System.Action endAction;

    private float k = 0;

    private float a = 0;

    private float orientation = 1.0f;

    private Vector3 lastRotate;
    private Vector3 curRotate;

    public float TotalTime
    {
        set
        {
            this.totalTime = value;
        }
    }

    public Vector3 EndPos
    {
        set
        {
            // Orientation only ever flips to -1 and is never reset to 1.
            if (value.z < 0)
            {
                orientation = -1;
            }
            // EndPos must be set after the object is placed, since the start position is captured
            // here.
            this.startPos = this.transform.localPosition;
            this.endPos = value;
            k = Calculate_K();
            a = startPos.z + endPos.z / 2;
            Debug.LogError("Start = " + startPos);
            Debug.LogError("End = " + endPos);
        }
    }

    public System.Action EndAction
    {
        set
        {
            this.endAction = value;
        }
    }

    void Start()
    {
       
    }

    void Update()
    {
        // dir is the z step for this frame, so the full z span takes totalTime seconds.
        float dir = endPos.z / totalTime * Time.deltaTime;
        //(x-a)^2 = -2ky
        //y = -( x^2 + a^2 - 2ax)/ 2k
        //y' = (2x-2a)/2k * s
        //y - y' = -(x^2+a^2-2ax)/2k - (2x-2a)/2k * s
        float transformY = 2 * k * (this.transform.localPosition.z - a) * dir;
        transform.localPosition += new Vector3(0, transformY, dir);


        // Here 57.3 converts radians to degrees; tilt is applied as the change from the previous
        // frame. A frame without time (paused) keeps the last tilt.
        if (dir != 0)
            curRotate.x = Mathf.Atan(transformY / dir) * 57.3f;
        transform.Rotate(curRotate.x - lastRotate.x, 0, 0);
      
        // Completion compares against startPos.z + endPos.z, which treats endPos as an offset
        // along z.
        if ((transform.localPosition.z - (startPos.z + endPos.z)) * orientation > 0)
        {
            if (endAction != null)
            {
                endAction();
            }
            Destroy(this);
        } 
        lastRotate.x = curRotate.x;
    }

    float Calculate_K()
    {
        // endPos.z must not be zero, or this divides by zero.
        return -endPos.y * 4 / Mathf.Pow(endPos.z,2);
    }
}
