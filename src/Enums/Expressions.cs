/*
 * Eight facial expressions, with Default at zero, the value an unset field holds.
 */
namespace Enums
{
    public enum Expressions
    {
        Default,
        Losing,
        Hit,
        Happy,
        Dizzy,
        Death,
        Berserk,
        Taunt
    }
}
