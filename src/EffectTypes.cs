/*
 * Declares the delegates used to signal updates of effects, effect references and texture
 * references, and the enumerations for effect style and lighting priority.
 */
namespace FXToolRM.FX
{
    public delegate void EffectUpdate(Effect effect);

    public delegate void EffectReferenceUpdate(EffectReference reference);

    public delegate void TextureReferenceUpdate(TextureReference reference);

    public enum EffectStyle
    {
        Invalid = -1,
        Spray = 0,
        Ring = 1,
        Beam = 2,
        Trail = 3,
        Combo = 4,
        Light = 5,
        Hyperspace = 6,
        LensFlare = 7,
    }

    public enum LightingPriority
    {
        High = 0,
        Low = 1,
    }
}
