using Enums;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Logger = ObmeLor.Common.Logger;

/// <summary>
/// A pop-up that shows while the local player is loading into a match and other players are gathering in the lobby
/// </summary>
public class UIMatchLoadingPopup : MonoBehaviour
{
	private const string LOADING_POPUP_PATH = "GUI/UIMatchLoadingPopup";
	private const string LOADING_ADS_PATH = "GUI/LoadingAds";

	protected static UIMatchLoadingPopup _instance = null;
	private static bool _popupIsVisible;

	[SerializeField]
	private List<Image> _redTeamSprites;
	[SerializeField]
	private List<Image> _blueTeamSprites;
	[SerializeField]
	private Image _adImage;
	[SerializeField]
	private Text _toolTip;

	private Sprite[] _adSprites;

	/// <summary>
	/// Shows the loading popup if it isn't already visible.
	/// </summary>
	public static void ShowLoadingPopup()
	{
		// The static flag, not _instance, stops a second popup from being created. OnDestroy
		// clears the flag, so the next call builds a new popup.
		if (!_popupIsVisible)
		{
			_popupIsVisible = true;
			var		ui	= ObmeLorResources.Instance.Load(LOADING_POPUP_PATH) as GameObject;

			_instance = Instantiate(ui).GetComponent<UIMatchLoadingPopup>();
		}
	}

	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		BBLGameManager.Instance.PlayerConnectedToMatch += PlayerConnectedToMatch;
		// The popup stays across the scene load into the match. Only DestroyLoadingPopup removes
		// it.
		DontDestroyOnLoad(gameObject);

		_adSprites = Resources.LoadAll<Sprite>(LOADING_ADS_PATH);
		// The integer Random.Range excludes its upper bound, so the index stays in 0..Length-1.
		// The tooltip below is picked the same way.
		_adImage.sprite = _adSprites[UnityEngine.Random.Range(0, _adSprites.Length)];
		_toolTip.text   = Constants.LoadingScreen.Tooltips[UnityEngine.Random.Range(0, Constants.LoadingScreen.Tooltips.Length)];

		UnityEngine.Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Events the player connected to match.
	/// </summary>
	/// <param name="player">Player.</param>
	private void PlayerConnectedToMatch(PhotonPlayer player)
	{
		// Each joining player fills the first unused slot of their team. That Image is then
		// dropped from the list, so the next player of that team gets the next slot. Players of
		// any other team color are not shown.
		if (player.TeamColor() == TeamColors.Red)
		{
			_redTeamSprites[0].sprite = player.ChampionSkinIcon();
			_redTeamSprites[0].gameObject.SetActive(true);
			_redTeamSprites.RemoveAt(0);
		}
		else if (player.TeamColor() == TeamColors.Blue)
		{
			_blueTeamSprites[0].sprite = player.ChampionSkinIcon();
			_blueTeamSprites[0].gameObject.SetActive(true);
			_blueTeamSprites.RemoveAt(0);
		}
	}

	/// <summary>
	/// Destroys the loading popup.
	/// </summary>
	public static void DestroyLoadingPopup()
	{
		GC.Collect();

		if (_instance != null)
			Destroy(_instance.gameObject);
	}

	/// <summary>
	/// Raises the destroy event.
	/// </summary>
	private void OnDestroy()
	{
		BBLGameManager.Instance.PlayerConnectedToMatch -= PlayerConnectedToMatch;

		_popupIsVisible = false;
	}
}
