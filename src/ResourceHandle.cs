/*
 * Gives callers one way to poll a resource load, whether it finished at once or runs as a bundle
 * request.
 */
using UnityEngine;

public interface ResourceHandle<T> {
	T Resource { get; }
	bool isDone { get; }
	float progress { get; }
}

public class DefaultResourceHandle<T> : ResourceHandle<T>
{
	private bool _isDone;

	public DefaultResourceHandle()
	{
		Resource = default (T);
		_isDone = false;
		progress = 0f;
	}

	public T Resource { get; set;}

	public bool isDone 
	{
		get { return _isDone;}
		// Marking done forces progress to 1; clearing it leaves progress unchanged.
		set { _isDone = value; if(_isDone) progress = 1f;}
	}

	public float progress { get; set; }
}

public class BundleResourceHandle<T> : ResourceHandle<T> where T : Object {

	public BundleResourceHandle() {}
	
	public AssetBundleRequest Request { get; set; }
	
	public T Resource{
		// Until Request is assigned, the handle reports a null resource, not done and zero
		// progress.
		get { return Request != null ? Request.asset as T : null; }
	}
	
	public bool isDone {
		get { return Request != null ? Request.isDone : false; }
	}
	
	public float progress {
		get { return Request != null ? Request.progress : 0.0f; }
	}
}
