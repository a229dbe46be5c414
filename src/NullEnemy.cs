/*
 * Barrier with no behaviour of its own; Start only caches the transform.
 */
using UnityEngine;

[AddComponentMenu("Barrier/Null Enemy")]
public class NullEnemy : Barrier 
{
	void Start()
	{
        _transform = transform;
	}
}
