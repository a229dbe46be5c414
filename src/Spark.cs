/*
 * Hides itself once lifeTime has passed since spawnTime. The caller must set spawnTime, because
 * the default of -10 hides it on the first Update.
 */
using UnityEngine;

[AddComponentMenu("General/Spark")]
public class Spark : MonoBehaviour
{
    public float lifeTime = 0.5f;
    public float spawnTime { get; set; }

    public GameObject go { get; set; }
    public Transform tf { get; set; }

    // Use this for initialization
    void Awake()
    {
        go = gameObject;
        tf = transform;

        spawnTime = -10;
    }

    // Update is called once per frame
    void Update()
    {
        if (Time.time > spawnTime + lifeTime)
        {
            go.SetActive(false);
        }
    }
}
