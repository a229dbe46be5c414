/*
 * A state whose enter and leave do nothing and whose update forwards to the current child, so
 * updates pass down nested machines. Both add methods reuse an existing component of type T on the
 * object, or add one. Only AddChild links the child back to this state as its parent.
 */
using UnityEngine;

public class SceneState : BaseState
{
    protected GameObject mUIRoot;
    //-------------------------成员函数------------
    //进入状态
    public override void OnEnter()
    {
    }
    //离开状态
    public override void OnLeave()
    {
    }
    public override void OnUpdate()
    {
        if (mStateCurrent != null)
        {
            mStateCurrent.OnUpdate();
        }
    }
    /// <summary>
    /// 添加子状态，弱状态
    /// </summary>
    public T AddInChild<T>(GameObject obj) where T : SceneState
    {
        T t = obj.GetComponent<T>();
        if(t == null)
        {
            t = obj.AddComponent<T>();
        }
        return t;
    }
    /// <summary>
    /// 添加子状态，强状态
    /// </summary>
    public T AddChild<T>(GameObject obj) where T:SceneState
    {
        T t = obj.GetComponent<T>();
        if(t == null)
        {
            t = obj.AddComponent<T>();
        }
        // Only this path sets mStateParent; AddInChild leaves it unset.
        t.mStateParent = this;
        return t;
    }
}
