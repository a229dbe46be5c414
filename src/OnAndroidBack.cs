/*
 * On Android, releasing the back key runs the action on top of a stack without removing it,
 * leaving removal to PopBackAction; with an empty stack a static onUnityBack Java method is called
 * instead.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OnAndroidBack : MonoBehaviour
{
	static Stack<System.Action> backActionStack = new Stack<System.Action>();
	public static void PushBackAction(System.Action backAction)
	{
		backActionStack.Push(backAction);
	}

	public static void PopBackAction()
	{
		backActionStack.Pop();
	}

	void Update()
	{
		if (Application.platform == RuntimePlatform.Android)
		{
			if(Input.GetKeyUp(KeyCode.Escape))
			{
				if(backActionStack.Count==0)
				{
					AndroidJavaClass jc = new AndroidJavaClass("com.lorberen.core.CoreActivity");  
					jc.CallStatic("onUnityBack");
				}else
				{
					System.Action doBackAction = backActionStack.Peek();
					if(doBackAction!=null)
						doBackAction();
				}
			}
		}
	}
}
