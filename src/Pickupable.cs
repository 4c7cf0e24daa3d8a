using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Base for networked pickups that blink before expiring and react when a player touches them.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public abstract class Pickupable : MonoBehaviour
{
    #region Delegates
    //def delegates
    private Action _onDestroyed;

    //def properties
    public event Action OnDestroyed
    {
        add { _onDestroyed += value; }
        remove { _onDestroyed -= value; }
    }

    #endregion

    #region Transforms

    [SerializeField] protected Transform _model;

    #endregion

    [SerializeField] protected PhotonView _photonView;

    [SerializeField] protected AudioClip _collectionSound;
    [SerializeField] protected float _collectionSoundVolume = 1.0f;

    [SerializeField] protected float _lifeTime = 10;
    protected float _lifeTimer;

    #region Blinking
    /// <summary>
    /// This is a fraction of the lifetime; with a 10 second life and 0.7, blinking starts at 7
    /// seconds.
    /// </summary>
    [SerializeField] private float _startBlinkingWaitTimePercentage;
    [SerializeField] private Color _blinkColor;
    [SerializeField] private float _blinkSpeedFactor;
    [SerializeField] private float _blinkSpeedIncreaseFactor;
    private bool _blink = false;
    private bool _blinkUp = true;
    private float _blinkLerpTime = 0;
    private Color _originalColor;
    #endregion

    #region Bools

    protected bool _collided;
    protected bool _pickedUp;

    //used for the automatic destruction
    protected bool _autoDestroy;

    #endregion

    protected abstract void TriggerEntered(Player player);

    protected virtual void Awake()
    {
        _photonView = _photonView != null ? _photonView : GetComponent<PhotonView>();
        // Falls back to the first child as the model, which throws if there are no children.
        _model = _model != null ? _model : transform.GetChild(0);
    }

    protected virtual void Start()
    {
        // Start the countdown
        if (_photonView.isMine && _lifeTime > 0)
        {
            // Only the owner runs the expiry countdown, so the pickup is destroyed once.
            StartCoroutine(WaitToDestroy());
        }

        if (_model != null)
        {
            if (_model.GetComponent<Renderer>().material.HasProperty("_Color"))
            {
                // The start colour is saved so blinking lerps between it and the blink colour.
                _originalColor = _model.GetComponent<Renderer>().material.color;
            }
        }
    }

  
    protected virtual void Update()
    {
        // Destroy the object if its owner is gone
        if (PhotonNetwork.isMasterClient && _photonView.owner == null)
        {
            GameObjectManager.Instance.DestroyGameObject(gameObject);
        }

        // Keep track of the life time
        _lifeTimer += Time.deltaTime;
        // Only auto-destroy pickups blink, because only they expire.
        if (_autoDestroy && !_blink && _lifeTimer >= _lifeTime * _startBlinkingWaitTimePercentage)
        {
            _blink = true;
        }

        if (_blink)
        {
            if (_blinkUp)
            {
                _blinkLerpTime += _blinkSpeedFactor * Time.deltaTime;
            }
            else
            {
                _blinkLerpTime -= _blinkSpeedFactor * Time.deltaTime;
            }

            // Clamping to exactly 0 or 1 is what lets the equality check below flip the direction.
            _blinkLerpTime = Mathf.Clamp(_blinkLerpTime, 0.0f, 1.0f);

            //phase out diffusion
            if (_model.GetComponent<Renderer>().material.HasProperty("_Color"))
            {
                _model.GetComponent<Renderer>().material.color = Color.Lerp(_originalColor, _blinkColor, _blinkLerpTime);
            }

            if (_blinkLerpTime == 1 || _blinkLerpTime == 0)
            {
                _blinkUp = !_blinkUp;
                // Each bounce speeds blinking up, so it gets faster as expiry nears.
                _blinkSpeedFactor += _blinkSpeedIncreaseFactor;
            }
        }
    }

    IEnumerator WaitToDestroy()
    {
        yield return new WaitForSeconds(_lifeTime);

        //only destroy when automatic destruction is set
        if(_autoDestroy)
        {
            GameObjectManager.Instance.DestroyGameObject(gameObject);
        }
    }
    
    protected void OnTriggerEnter(Collider other)
    {
        // Don't process if a player has already picked up the object
        if (_pickedUp)
        {
            return;
        }

        // If the other collider is attached to the player, have the player consume this object
        Player playerComponent = other.gameObject.GetComponent<Player>();

        if (playerComponent != null)
        {
            //affect the player when they touch the collider of the pickupable & call child methods
            TriggerEntered(playerComponent);
        }

        // Otherwise, if the object has an animation, play it
        else if (GetComponent<Animation>() != null && !GetComponent<Animation>().isPlaying)
        {
            GetComponent<Animation>().Play();
        }
    }

    void OnDestroy()
    {
        if (_onDestroyed != null)
        {
            _onDestroyed();
        }
    }
}
