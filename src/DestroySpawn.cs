using UnityEngine;

/// <summary>
/// Lets animation events destroy spawned objects by naming this method.
/// </summary>
[AddComponentMenu("Barrier/DestroySpawns")]
public class DestroySpawn : MonoBehaviour {
    // Method for AnimationEvent
    // The method name is called directly in the animation.
    public void DestroySpawns(GameObject go) {
        Destroy(go);
    }
}
