/*
 * Lists four metric kinds, whose default underlying values run from zero to three.
 */
namespace DccValidationLib.Validations
{
    public enum ValidationMetric
    {
        FileSize,
        Texture,
        Meshcount,
        Mipmaps
    }
}
