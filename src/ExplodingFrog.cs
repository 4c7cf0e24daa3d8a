/*
 * Makes a networked frog explode once: a DamageDealer entering its trigger, or any caller of
 * TriggerExplosion, starts the DisturbFrog coroutine locally and sends an RPC so other clients run
 * it too. The coroutine plays the attack animation and countdown sound, waits the animation
 * length, spawns an explosion particle and destroys the frog. _isExploding stops repeated triggers
 * on each client.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class ExplodingFrog : MonoBehaviour
{
	/// <summary>
	/// Must match the DisturbFrogRpc method name, since Photon looks RPCs up by name.
	/// </summary>
	private const string DISTURB_FROG_RPC_METHOD_NAME = "DisturbFrogRpc";
	private const string EXPLOSION_PARTICLE_FILE_PATH = "ExplodingFrogParticle";

	#region Private Fields
	[SerializeField]
	private AnimationComponent _animationComponent;
	[SerializeField]
	private AudioClip _explosionCountdownSound;
	[SerializeField]
	private AutoPlaySound _autoPlaySound;
	private PhotonView _photonView;
	private bool _isExploding;
	#endregion

    #region Private Methods
    #region Unity Methods
    private void Awake()
	{
		_photonView = gameObject.GetComponent<PhotonView>();
		_animationComponent = _animationComponent != null ? _animationComponent : gameObject.GetComponent<AnimationComponent>();
		_autoPlaySound = _autoPlaySound != null ? _autoPlaySound : gameObject.GetComponent<AutoPlaySound>();
	}

	/// <summary>
	/// OnTriggerEnter is called when a collider comes within range of the trigger
	/// </summary>
	/// <param Name="other">The collider entering the trigger</param>
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.GetComponent<DamageDealer>() != null)
		{
			TriggerExplosion();
		}
	}

    /// <summary>
    /// Without an AnimationComponent it logs and never explodes. The sound starts late enough to
    /// end with the animation: a 5 second clip and a 2 second animation start playback at 3
    /// seconds.
    /// </summary>
    public IEnumerator DisturbFrog()
    {
		if (_isExploding)
		{
			yield break;
		}
		_isExploding = true;
		if (_animationComponent != null)
		{
			AnimationClip explosionAnimation = _animationComponent.PlayAnimation(Enums.AnimationType.Attack);
			if (_autoPlaySound != null)
			{
				Destroy(_autoPlaySound);
			}

			if (_explosionCountdownSound != null)
			{
				GetComponent<AudioSource>().clip = _explosionCountdownSound;
				GetComponent<AudioSource>().time = explosionAnimation != null ? _explosionCountdownSound.length - explosionAnimation.length : 0f;
				GetComponent<AudioSource>().Play();
			}
			else
			{
				Logger.Error("ExplosionCountdownSound AudioClip is null.");
			}

			if (explosionAnimation != null)
			{
				yield return new WaitForSeconds(explosionAnimation.length);
			}

			GameObjectManager.Instance.CreateObject(string.Format("Particles/{0}", EXPLOSION_PARTICLE_FILE_PATH), transform.position, Quaternion.identity);

			GameObjectManager.Instance.DestroyGameObject(gameObject);
		}
		else
		{
			Logger.Error("Animation Component is null.");
		}
    }

	[PunRPC]
	private void DisturbFrogRpc()
	{
		StartCoroutine(DisturbFrog());
	}

	public void TriggerExplosion()
	{
		if (_isExploding)
		{
			return;
		}
		StartCoroutine(DisturbFrog());
		// Others excludes the sender, which has already started the coroutine locally.
		_photonView.RPC(DISTURB_FROG_RPC_METHOD_NAME, PhotonTargets.Others);
	}
    #endregion Unity Methods
    #endregion Private Methods
}
