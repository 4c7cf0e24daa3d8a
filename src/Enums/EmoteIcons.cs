/*
 * Four emote icons; Ping comes first, so a default value is Ping.
 */
namespace Enums
{
    public enum EmoteIcons
    {
        Ping,
        Help,
        Follow,
        Taunt
    }
}
