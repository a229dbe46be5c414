/*
 * Declares an empty component that has only an editor menu entry.
 */
using UnityEngine;

[AddComponentMenu("Managers/Map LightMap Manager")]
public class MapLightMapManager : MonoBehaviour
{
}
