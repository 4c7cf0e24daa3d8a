/*
 * A HUD list button whose sub-buttons appear and disappear by playing per-index intro and outro
 * clips. Pressing the button toggles the list, and releasing it or pressing any sub-button closes
 * it. IconNames, SubButtonDisplayText, ButtonActions and both clip lists must be set before
 * Initialize, with an entry for every index used.
 */
using System.Collections.Generic;
using UnityEngine;

public class HudListButtonAnimation : HudListButtonBase
{
    public List<AnimationClip> ButtonIntroAnimations { get; set; }
    public List<AnimationClip> ButtonOutroAnimations { get; set; }

    public override void RaiseButtonPressed()
    {
        base.RaiseButtonPressed();

        if (_isOpen == false)
        {
            // If the list isn't open then open it
            OpenList();
        }
        else
        {
            // Otherwise close it
            CloseList();
        }
    }

    public override void RaiseButtonReleased(Vector2 position)
    {
        base.RaiseButtonReleased(position);
        CloseList();
    }

    protected override void CreateSubButtonList()
    {
        for (int i = 0; i < IconNames.Count; i++)
        {
            // Failed creations are added as null and removed only after the loop, so inside the
            // loop _subButtons[i] stays matched to index i and its clips.
            _subButtons.Add(CreateSubButton(i));

            if (_subButtons[i] != null)
            {
                _subButtons[i].ButtonPressedEvent += SubButtonPressed;
                // Clips are added under their own names so OpenList and CloseList can play them by
                // name.
                _subButtons[i].GetComponent<Animation>().AddClip(ButtonIntroAnimations[i], ButtonIntroAnimations[i].name);
                _subButtons[i].GetComponent<Animation>().AddClip(ButtonOutroAnimations[i], ButtonOutroAnimations[i].name);
                _subButtons[i].gameObject.SetActive(false);
            }
        }

        _subButtons.RemoveAll(button => button == null);
    }

    protected virtual void OpenList()
    {
        _isOpen = true;

        int buttonIndex = 0;
        foreach (var button in _subButtons)
        {
            button.gameObject.SetActive(true);
            button.GetComponent<Animation>().Stop();
            button.GetComponent<Animation>().Play(ButtonIntroAnimations[buttonIndex].name);
            buttonIndex++;
        }

        //update the hotspots once all the animations are complete
        Invoke("UpdateHotSpots", ButtonIntroAnimations[0].length);
    }

    private void SubButtonPressed(UIButton button)
    {
        CloseList();
    }

    public virtual void CloseList()
    {
        // The guard means a release and a sub-button press in the same close play the outros only
        // once. The buttons stay active after their outro.
        if (_isOpen == true)
        {
            _isOpen = false;

            int buttonIndex = 0;
            foreach (var button in _subButtons)
            {
                button.GetComponent<Animation>().Stop();
                button.GetComponent<Animation>().Play(ButtonOutroAnimations[buttonIndex].name);
                buttonIndex++;
            }
        }
    }
}
