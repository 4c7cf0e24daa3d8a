/*
 * Three settings sliders: sound volume, music volume and sensitivity.
 */
namespace Enums
{
    public enum SliderValue
    {
        SoundVolume,
        MusicVolume,
        Sensitivity
    }
}
