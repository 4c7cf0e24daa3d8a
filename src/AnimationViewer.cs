/*
 * Spawns one copy of a character prefab and draws an immediate-mode GUI with three rows of
 * buttons, one button for each entry in the character's full-body, upper-body and lower-body
 * animation lists. Pressing a button plays that animation type on the matching body layer of the
 * spawned character's AnimationComponent.
 */
using UnityEngine;

/// <summary>
/// A quick and dirty script to see the animations in the Animation Viewer
/// </summary>
public class AnimationViewer : MonoBehaviour
{
    //-------------------------------------
    // Private / Protected
    [SerializeField]
    private GameObject _characterPrefab;

    private GameObject _currentCharacter;
    private AnimationComponent _currentAnimationComponent;

    void Awake()
    {
        // Instantiate returns an Object, and the cast yields null if it is not a GameObject. In
        // that case the AnimationComponent lookup is skipped and the field stays unset.
        _currentCharacter = Instantiate(_characterPrefab) as GameObject;
        if (_currentCharacter != null)
        {
          _currentAnimationComponent = _currentCharacter.GetComponent<AnimationComponent>();
        }
    }

    /// <summary>
    /// OnGUI can run several times per frame, once for each GUI event. The lists are read on every
    /// pass, so changes to them show up on the next pass.
    /// </summary>
    void OnGUI()
    {
        GUILayout.Label("Full body");
        GUILayout.BeginHorizontal();
        foreach (AnimationComponent.AnimationTypeComponent animationType in _currentAnimationComponent.AnimationList)
        {
            DrawAnimationButton(animationType.CurrentAnimationType, Enums.AnimationListType.FullBody);
        }
        GUILayout.EndHorizontal();

        GUILayout.Label("Upper Body");
        // The upper and lower rows are capped at the screen width; the full-body row has no cap.
        GUILayout.BeginHorizontal(GUILayout.MaxWidth(Screen.width));
        foreach (AnimationComponent.AnimationTypeComponent animationType in _currentAnimationComponent.UpperAnimationList)
        {
            DrawAnimationButton(animationType.CurrentAnimationType, Enums.AnimationListType.UpperBody);
        }
        GUILayout.EndHorizontal();

        GUILayout.Label("Lower Body");
        GUILayout.BeginHorizontal(GUILayout.MaxWidth(Screen.width));
        foreach (AnimationComponent.AnimationTypeComponent animationType in _currentAnimationComponent.LowerAnimationList)
        {
            DrawAnimationButton(animationType.CurrentAnimationType, Enums.AnimationListType.LowerBody);
        }
        GUILayout.EndHorizontal();
    }

    void DrawAnimationButton(Enums.AnimationType type, Enums.AnimationListType listType)
    {
        // GUILayout.Button returns true only during the event pass in which the click occurs, so
        // each click plays the animation once.
        if (GUILayout.Button(type.ToString()))
        {
            _currentAnimationComponent.PlayAnimation(type, listType);
        }
    }
}
