/*
 * Provides two static coroutines that ramp up the main camera's BlurEffect and then load a level:
 * the first reloads the current level after reverting map and mission state, and the second clears
 * the map cache and loads "MainMenu". Callers must run them with StartCoroutine on some
 * MonoBehaviour.
 */
using UnityEngine;
using System.Collections;

public class MyBlurEffect : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    } 

    /// <summary>
    /// Requires Camera.main to have a BlurEffect; the component is enabled before the first yield.
    /// </summary>
    public static IEnumerator MyBlurLoad()
    {
        BlurEffect be = Camera.main.GetComponent<BlurEffect>();
        be.enabled = true;
        float iterations = be.iterations;
        yield return null;
        while (true)
        {
            // Uses unscaled time so that the ramp still advances when timeScale is 0; for example,
            // 2 iterations with a 0.02 step becomes 2.36, and the int cast truncates that to 2.
            iterations = Mathf.Lerp(iterations, 20, Time.unscaledDeltaTime);
            if (iterations > 10)
                break;
            be.iterations = (int)iterations;
            yield return null;
        }
        
        // The time scale is restored before the reload so that the new level does not start
        // paused.
        Time.timeScale = 1.0f;
        MapManager.Share.Revert();
        MissionManager.Share.Revert();
        Application.LoadLevel(Application.loadedLevelName);
    }

    public static IEnumerator BlurLoadmainMenu()
    {
        BlurEffect be = Camera.main.GetComponent<BlurEffect>();
        be.enabled = true;
        float iterations = be.iterations;
        yield return null;
        while (true)
        {
            iterations = Mathf.Lerp(iterations, 20, Time.unscaledDeltaTime);
            if (iterations > 10)
                break;
            be.iterations = (int)iterations;
            yield return null;
        }

        Time.timeScale = 1.0f;
        // Unlike the reload path, this clears the map cache instead of calling MapManager.Revert.
        MapManager.Share.DestroyAllMapCache();
        MissionManager.Share.Revert();
        
        Application.LoadLevel("MainMenu");
    }
}
