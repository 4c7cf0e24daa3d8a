/*
 * When the main menu loads, puts patching to sleep, clears the kill history, sets the game state
 * to Menu and destroys any local player. It then reconnects to Photon in online mode, and Start
 * clears the game mode.
 */
using UnityEngine;
using ObmeLorEngine.Core.Enums;

public class MainMenuInitializer : MonoBehaviour 
{
	private void Awake()
	{
		#region Kill Logic 

		PatchingManager.Instance.Sleep();
		PlayerInfoManager.Instance.ClearKillHistory();
		BBLGameManager.Instance.GameState = GameState.Menu;

		if(GameObjectManager.Instance.LocalPlayer != null)
		{
			GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer, false);
		}

		#endregion
		#region Re-establish Logic
		
		PhotonConnectionManager.Instance.SetOfflineMode(false);
		PhotonConnectionManager.Instance.ConnectToPhoton();

		#endregion
	}

	private void Start()
	{
		//Clear Game Mode
		BBLGameManager.Instance.DestroyGameMode();
	}
}
