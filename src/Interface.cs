/*
 * Declares contracts for menus that are displayed and hidden, objects raising collision enter,
 * stay and exit events, Photon view serialization, and an observer notified of each purchase and
 * verification outcome.
 */
using System;
using UnityEngine;

public interface IMenu 
{
	void Display();
	void Hide();
}

//Used for Collidable events
public interface ICollisionHandler
{
	event Action<Collision> CollisionEnter;
	event Action<Collision> CollisionStay;
	event Action<Collision> CollisionExit ;
}

public interface IPunObservable
{
    /// <summary>
    /// One method serves both directions; the stream reports whether this call writes or reads.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

public interface IIAPObserver
{
	void HandleInAppPurchaseComplete(InAppPurchaseProfile profile);
	void HandleInAppPurchaseFailed(string productId, string json);
	void HandleInAppPurchaseRestored(string productId, string json);
	void HandleInAppPurchaseCancelled();
	void HandleVerificationCompleted(InAppPurchaseProfile profile);
	void HandleVerificationFailed(string productId);
	void HandleReceivedProductInfo();
}
