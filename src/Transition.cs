/*
 * Plays a slide-in each time the object is enabled. It removes any leftover iTween components,
 * offsets the object by dis in the From direction, and after 0.01 s tweens it back to its original
 * local position. The first enable records that position. Later enables snap back to it first, so
 * offsets never pile up.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("UI/Transition")]
public class Transition : MonoBehaviour
{
    public enum Direction
    {
        None,
        Left,
        Right,
        Up,
        Down
    }

    private bool m_start;
    private Vector3 orignalPos;

    public Direction From;
    public float dis;
    public float delay;
    public float time = 0.5f;
    public iTween.EaseType easeType = iTween.EaseType.linear;

    public void OnEnable()
    {
        // Removing earlier tweens keeps an unfinished one from fighting the new slide.
        iTween[] i_tweens = gameObject.GetComponents<iTween>();
        for (int i = 0; i < i_tweens.Length; ++i)
        {
            Destroy(i_tweens[i]);
        }
        StartCoroutine(Move());
    }

    System.Collections.IEnumerator Move()
    {
        // With an original position of (0, 0), From Left and dis 300, the object starts at (-300,
        // 0) and tweens to (0, 0) over time seconds after delay.
        if (m_start)
        {
            transform.localPosition = orignalPos;
        }
        else
        {
            m_start = true;
            orignalPos = transform.localPosition;
        }
        Vector3 pos = transform.localPosition;
        switch (From)
        {
            // None leaves the position unchanged, so the tween only runs in place.
            case Direction.None:
                break;
            case Direction.Left:
                pos.x -= dis;
                break;
            case Direction.Right:
                pos.x += dis;
                break;
            case Direction.Up:
                pos.y += dis;
                break;
            case Direction.Down:
                pos.y -= dis;
                break;
        }
        transform.localPosition = pos;
        // The tween starts after this short wait.
        yield return new WaitForSeconds(0.01f);
        iTween.MoveTo(gameObject, iTween.Hash("position", orignalPos, "islocal", true, "time", time, "easeType", easeType, "delay", delay));
    }
}
