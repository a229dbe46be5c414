/*
 * Holds a single static gyro toggle, false by default, that is shared across the whole app.
 */
using UnityEngine;

public class GameSettings
{
    private static bool s_toggleGyro = false;
    public static bool toggleGyro
    {
        set { s_toggleGyro = value; }
        get { return s_toggleGyro; }
    }
}
