/*
 * Two static classes of string constants: St2 names seven categories (three tutorials, patching,
 * chest, currency and account), and St3 names two more, key and boost.
 */
namespace Constants.UpsightConstants
{
    public static class St2
    {
        public const string PLAY_TUTORIAL = "PlayTutorial";
        public const string PURCHASING_TUTORIAL = "PurchasingTutorial";
        public const string MATCH_MAKING_TUTORIAL = "MatchMakingTutorial";
        public const string PATCHING = "Patching";
        public const string CHEST = "Chest";
        public const string CURRENCY = "Currency";
        public const string ACCOUNT = "Account";
    }
}

namespace Constants.UpsightConstants
{
    public static class St3
    {
        public const string KEY = "Key";
        public const string BOOST = "Boost";
    }
}
