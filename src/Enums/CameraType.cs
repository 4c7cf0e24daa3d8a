/*
 * Four camera modes, with FirstPerson at zero as the default value.
 */
namespace Enums
{
    public enum CameraType
    {
        FirstPerson,
        ThirdPerson,
        Death,
        Menu
    }
}
