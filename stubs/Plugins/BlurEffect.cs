// Stand-in for Unity 4 Standard Assets' BlurEffect image effect (Pro): keeps its iterations setting; draws nothing.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
	public int iterations = 3;
}
