/*
 * Swaps the player's skin to a material loaded by name for AbilityDuration, then restores the skin
 * that was current when the coroutine started. The path combines the character name and
 * MaterialName. If the load fails, only a warning is logged and the skin is untouched. On death
 * the remembered original is reapplied.
 */
using UnityEngine;
using System.Collections;

public class ReplaceCharacterMaterialAbility : AbilityBase
{
    private Material _characterMaterial;
        
    public string MaterialName { get; set; }

    private Material _originalMaterial;

    public override void Use()
    {
       StartCoroutine(ChangeMaterialTemporarily());
    }

    private IEnumerator ChangeMaterialTemporarily()
    {
        // Captured before swapping so both the timed restore and OnDeathHandler can put it back.
        this._originalMaterial = this._player.CharacterModelComponent.CurrentCharacterSkinMaterial;

        // Example: character "Knight" with MaterialName "Gold" loads Characters/Skins/Knight/Gold.
        this._characterMaterial = ObmeLorResources.Instance.Load("Characters/Skins/" + this._player.CharacterName + "/" + MaterialName) as Material;

        if (this._characterMaterial != null)
        {
            this._player.CharacterModelComponent.SetSkin(this._characterMaterial, this._player.CurrentTeamColor);

            yield return new WaitForSeconds(this.AbilityDuration);

            this._player.CharacterModelComponent.SetSkin(this._originalMaterial, this._player.CurrentTeamColor);
        }
        else
        {
            Debug.LogWarning("Couldn't find material " + this.MaterialName);
            yield return null;
        }
    }

    protected override void OnDeathHandler(DamageInfo info)
    {
        base.OnDeathHandler(info);

        // Restores only after a skin has been captured, meaning Use has started at least once.
        if (this._originalMaterial != null)
        {
            this._player.CharacterModelComponent.SetSkin(this._originalMaterial, this._player.CurrentTeamColor);
        }
    }
}
