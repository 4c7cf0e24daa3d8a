using System;
using System.Collections;
using UnityEngine;

#if UNITY_EDITOR || DEBUG
/// <summary>
/// Loads a resource in a specific asset bundle. Debug/Editor only
/// 
/// load thunderwelshredeemer
/// </summary>
public class LoadAssetBundleResource : UnityCommand
{

	/// <summary>
	/// Executes making the asset bundle load request through the asset bundle manager
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		if(options.Length != 1)
		{
			return "Expected 1 option, recieved: " + options.Length;
		}
		
		StartCoroutine("LoadResource",options);

		return "Loaded " + options[0];
	}
	private IEnumerator LoadResource(string[] options)
	{
		//Create the request to load via the SkyVo Resource Manager to utilize asset bundle caching
		ResourceHandle<UnityEngine.Object> resource = ObmeLorResources.Instance.LoadAsync(options[0]);
		while(!resource.isDone)
		{
			yield return null;
		}

		if(resource != null && resource.Resource != null)
		{
			Vector3 position = Vector3.zero;
			
			if(CameraManager.Instance.CurrentCamera != null)
			{
				position = CameraManager.Instance.CurrentCamera.transform.position;
				position += CameraManager.Instance.CurrentCamera.transform.TransformDirection(Vector3.forward) * 3.0f;
			}

			GameObject newResource = Instantiate(resource.Resource, position, new Quaternion(0.0f, 0.0f, 0.0f, 0.0f)) as GameObject;
		}
    }

}
#endif //#if UNITY_EDITOR || DEBUG
