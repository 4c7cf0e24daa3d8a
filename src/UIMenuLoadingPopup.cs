/*
 * Shows a loading popup with a random ad image and tooltip while a scene loads, then tries a menu
 * ad and destroys itself. A static flag blocks a second popup until OnDestroy clears it. Setup
 * keeps the popup across scene loads, turns the UI event system off and starts a coroutine that
 * waits for the AsyncOperation to finish.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class UIMenuLoadingPopup : MonoBehaviour
{
    private const string LOADING_POPUP_PATH = "GUI/UIMenuLoadingPopup";
    private const string LOADING_ADS_PATH = "GUI/LoadingAds";

    //---Private Static Variables---//
    private static bool _popupIsVisible = false;

    //---Serialized Private Variables---//
    [SerializeField]
    private Image _adImage;
    [SerializeField]
    private Text _toolTip;

    //---Private Variables---//
    private Sprite[] _adSprites;

    //---PUBLIC METHODS---//
    public static void ShowLoadingPopup(AsyncOperation loadingOperation)
    {
        // A call made while a popup exists is ignored, and its operation is not tracked by any
        // popup.
        if (!_popupIsVisible)
        {
            _popupIsVisible = true;
            GameObject popupObject = ObmeLorResources.Instance.Load(LOADING_POPUP_PATH) as GameObject;
            UIMenuLoadingPopup loadingPopup = Instantiate<GameObject>(popupObject).GetComponent<UIMenuLoadingPopup>();
            loadingPopup.Setup(loadingOperation);
        }
    }

    public void Setup(AsyncOperation loadingOperation)
    {
        // Kept across scene loads so the popup stays visible while the awaited scene replaces the
        // current one.
        DontDestroyOnLoad(gameObject);
        UIEventSystem.ToogleEventSystem(false);

        _adSprites = Resources.LoadAll<Sprite>(LOADING_ADS_PATH);
        // Random.Range with int arguments excludes the maximum, so the index falls between 0 and
        // Length - 1.
        _adImage.sprite = _adSprites[UnityEngine.Random.Range(0, _adSprites.Length)];
        _toolTip.text = Constants.LoadingScreen.Tooltips[UnityEngine.Random.Range(0, Constants.LoadingScreen.Tooltips.Length)];

        StartCoroutine(LoadLevelCoroutine(loadingOperation));
    }

    //---PRIVATE METHODS---//
    private IEnumerator LoadLevelCoroutine(AsyncOperation operation)
    {
        while (!operation.isDone)
        {
            yield return null;
        }

        // Runs only after the operation reports isDone.
        AdManager.TryShowMenuAd();
        DestroyLoadingPopup();
    }

    private void DestroyLoadingPopup()
    {
        GC.Collect();
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        _popupIsVisible = false;
    }
}
