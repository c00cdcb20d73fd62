/*
 * Enumerates the slider kinds; values are spaced, not sequential.
 */
namespace ObneRia.Nop.Plugins.AnywhereSliders.Domain.Sliders
{
    public enum SliderType
    {
        Carousel2D = 0,
        Carousel3D = 5,
        Nivo = 10,
    }
}
