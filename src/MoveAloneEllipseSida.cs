/*
 * Moves the object along an ellipse with semi-axes a and b by adding each frame's elapsed time to
 * the angle sida and translating by the ellipse's tangent at that angle.
 */
using UnityEngine;

class MoveAloneEllipseSida : MonoBehaviour
{

    float sida = 0;//起始角度

    float a = 100;//长轴
    float b = 100;//短轴

    void Update()
    {
        float distance = Time.deltaTime;
        sida += distance;
        //速度补充
        distance *= ACpluseBS(sida);
        // The tangent of (a cos t, b sin t) is (-a sin t, b cos t); multiplying it by the angle
        // step gives this frame's displacement in local space.
        transform.Translate(new Vector3(-distance * a * Mathf.Sin(sida), distance * b * Mathf.Cos(sida)));
    }
    float ACpluseBS(float sida)
    {
        if (a == b)
        {
            return 1;
        }
        // At sida 0 this gives a/b and at a quarter turn b/a; with equal axes the early return
        // gives 1, which is a circle of radius 100 traversed at 100 units per second.
        return Mathf.Sqrt(Mathf.Pow(a * Mathf.Cos(sida), 2) + Mathf.Pow(b * Mathf.Sin(sida), 2)) / Mathf.Sqrt(Mathf.Pow(a * Mathf.Sin(sida), 2) + Mathf.Pow(b * Mathf.Cos(sida), 2));
    }


}
