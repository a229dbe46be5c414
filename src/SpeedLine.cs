/*
 * Shows a speed-line effect with two line objects that scroll along z and wrap around. Start
 * publishes the static instance, places the lines at ±lineLength/2 and hides them. Update keeps
 * the container at the player's z position through ShootManager. While showLine is true, it moves
 * each line and jumps it forward once it falls far enough behind.
 */
using UnityEngine;

[AddComponentMenu("General/Speed Line")]
public class SpeedLine : MonoBehaviour
{
    public static SpeedLine instance { get; set; }
    public float lineLength;
    public Transform lineFirst;
    public Transform lineSecond;

    Transform _transform;

    public float speed = -100f;

    public bool d_showLine;
    public bool showLine
    {
        get
        {
            return d_showLine;
        }
        set
        {
            // Acts only on a change, so the lines are shown or hidden only on a real transition.
            if (d_showLine != value)
            {
                d_showLine = value;
                lineFirst.gameObject.SetActive(showLine);
                lineSecond.gameObject.SetActive(showLine);
            }
        }
    }

    void Start()
    {
        instance = this;
        _transform = transform;

        // These are world positions, and they center the pair on the origin.
        lineFirst.position = Vector3.back * lineLength / 2.0f;
        lineSecond.position = Vector3.forward * lineLength / 2.0f;

        // The field is set first so the setter sees a change and hides both lines.
        d_showLine = true;
        showLine = false;
    }

    void Update()
    {
        if (ShootManager.instance != null && ShootManager.instance.playerTransform != null)
        {
            _transform.position = new Vector3(_transform.position.x, _transform.position.y, ShootManager.instance.playerTransform.position.z);
        }

        if (showLine)
        {
            // With lineLength 20, a line whose local z drops below -30 is moved 40 along its own
            // z. That puts it at about +10, ahead of the other line.
            if (lineFirst.localPosition.z < -lineLength * 1.5f)
            {
                lineFirst.Translate(0, 0, lineLength * 2);
            }
            if (lineSecond.localPosition.z < -lineLength * 1.5f)
            {
                lineSecond.Translate(0, 0, lineLength * 2);
            }
            lineFirst.Translate(0, 0, speed * Time.deltaTime);
            lineSecond.Translate(0, 0, speed * Time.deltaTime);
        }

    }
}
