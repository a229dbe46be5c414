/*
 * Abstract state machine in which each state can also host a current child state. ChangeToState
 * leaves the current child, links it as the new child's previous state, then enters the new child.
 * ToStateLast walks back along that link. Subclasses supply the enter, leave and update behaviour.
 */
using UnityEngine;

public abstract class BaseState : MonoBehaviour
{
    //上一个状态
    protected BaseState mStateLast;
    //当前所在状态
    protected BaseState mStateCurrent;
    //父状态机
    protected BaseState mStateParent;
    //进入状态
    public abstract void OnEnter();
    //离开状态
    public abstract void OnLeave();
    //状态执行
    public abstract void OnUpdate();
    //改变状态
    public virtual void ChangeToState(BaseState next)
    {
        // Switching to the state that is already current does nothing, so OnEnter is not run a
        // second time.
        if(next == mStateCurrent) return;
        if (mStateCurrent != null)
        {
            mStateCurrent.OnLeave();
        }

        if (next == null)
        {
            mStateCurrent = null;
        }
        else
        {
            // The back-link is stored on the incoming state. ToStateLast follows it, and stops
            // once it reaches a state whose link is null.
            next.mStateLast = mStateCurrent;         
            mStateCurrent = next;
            mStateCurrent.OnEnter();
        }
    }

    //到达上一个状态
    public void ToStateLast()
    {
        if (mStateCurrent == null) return;
        mStateCurrent.OnLeave();
        mStateCurrent = mStateCurrent.mStateLast;
        if (mStateCurrent != null)
        {
            mStateCurrent.OnEnter();
        }
    }
}
