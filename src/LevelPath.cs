/*
 * Holds an ordered list of path point transforms and a path type. Each Update reparents the points
 * under this object and links each point's PathObject to its predecessor.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelPath : MonoBehaviour
{
	private List<Transform>		_path;
	private Enums.PathType		_pathType;


	public LevelPath(List<Transform> path)
	{
		_path = path;
	}
	
	public LevelPath()
	{
		_path = new List<Transform>();
	}
	
	
	public Transform StartingPoint
	{
		get
		{
			// An empty path yields null instead of throwing.
			if (_path.Count <= 0)
			{
				return null;
			}

			return _path[0];
		}
	}
	
	public List<Transform> Points
	{
		get { return _path; }
		set { _path = value; }
	}
	
	public Enums.PathType TypeOfPath
	{
		get { return _pathType; }
		set { _pathType = value; }
	}
	
	
	public void Update()
	{
		for (int i = 0; i < _path.Count; ++i)
		{
			if (i > 0)
			{
				// Every point after the first needs a PathObject component.
				_path[i].GetComponent<PathObject>().LastPathObject = _path[i - 1];
			}

			_path[i].parent = transform;
		}
	}
}
