/*
 * Scene state that adds no members or behaviour to SceneState.
 */
using UnityEngine;

public class SceneAchievement : SceneState
{

}
