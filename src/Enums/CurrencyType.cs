// ReSharper disable InconsistentNaming
namespace Enums
{
    /// <summary>
    /// Specifies the type of currency in a given packet balance change. If the value is none,
    /// then the function receiving this transaction specification will fail
    /// </summary>
    public enum CurrencyType
    {
#pragma warning disable 1591
        /// <summary>
        /// RM is -1 and HardCurrency starts at 1; 0 is None, so a zero default never matches a
        /// real currency. The armor pieces follow in order, ending with TitaniumPiece at 8.
        /// </summary>
        RM = -1,
        HardCurrency = 1,
        SoftCurrency,
        OliverArmorPiece,
        AstoriaArmorPiece,
        GrahamArmorPiece,
        RiggsArmorPiece,
        WillArmorPiece,
        TitaniumPiece,
        None = 0
#pragma warning restore 1591
    }
}
