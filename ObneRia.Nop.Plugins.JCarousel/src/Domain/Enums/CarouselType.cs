/*
 * Enumerates carousel kinds; JCarousel is the only value defined.
 */
namespace ObneRia.Nop.Plugins.JCarousel.Domain.Enums
{
    public enum CarouselType
    {
        JCarousel
    }
}
