using UnityEngine;

/// <summary>
/// Enemy that never moves or attacks; it only faces its target. It's used by QuestType > Kill
/// </summary>
public class DocileEnemy: AIInput 
{
	public override void SetPathPoint(Vector3 destination)
	{
		_navMeshAgent.Stop();
	}
	
	protected override void RunningForwardState()
	{
		if (_target != null)
		{
			transform.LookAt(_target.transform);
			_navMeshAgent.Stop();
			PlayAnimation(Enums.AnimationType.Idle);
		}
	}
}
