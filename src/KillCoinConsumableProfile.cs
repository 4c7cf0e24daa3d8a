
/// <summary>
/// Kill coin consumable profile.
/// </summary>
[System.Serializable]
public class KillCoinConsumableProfile : BaseProfile
{
    private const char KILL_COIN_CONSUMABLE_DELIMITER = ';';

    /// <summary>
    /// Defaults: a 10-unit heal lasting 10 s with a 1 s cooldown, costing 25 kill coins. The
    /// catalog constructor does not change any of these.
    /// </summary>
    public KillCoinConsumableProfile()
    {
        PrefabName = "KillCoinConsumablePrefab";
        KillCoinCost = 25;
        TypeOfConsumable = Enums.ConsumableType.Heal;
        Duration = 10f;
        Amount = 10f;
        Cooldown = 1f;
    }

    public KillCoinConsumableProfile(GameItem gameItem) : this()
    {
        // Type is assigned first, so LoadBaseProfile can override it.
        Type = Enums.EntityType.KillCoinConsumable;
        LoadBaseProfile(gameItem);
    }

    /// <summary>
    /// Item ids of the consumables given by default. The array is readonly, but its elements can
    /// still be changed.
    /// </summary>
    public static readonly string[] DEFAULT_GEAR =
    {
        "kc000", "kc001", "kc005"
    };

    public string PrefabName { get; private set; }

    /// <summary>
    /// The cost of the kill coin consumable.
    /// </summary>
    public int KillCoinCost { get; private set; }        

    /// <summary>
    /// The duration (in seconds) of the effect.
    /// </summary>
    public float Duration
    {
        get;
        private set;
    }

    /// <summary>
    /// The amount for the effect.  E.g if it is a HP Consumable then the consumable will restore HP equalling the Amount float.
    /// The context of this amount depends on the ConsumableType
    /// </summary>
    public float Amount
    {
        get;
        private set;
    }

    /// <summary>
    /// The cooldown.
    /// </summary>
    public float Cooldown
    {
        get;
        private set;
    }

    /// <summary>
    /// The type of consumable.
    /// </summary>
    public Enums.ConsumableType TypeOfConsumable
    {
        get;
        private set;
    }
}//End of Class KillCoinConsumableProfile
