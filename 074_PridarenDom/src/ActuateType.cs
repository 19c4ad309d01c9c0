/*
 * Defines a two-member enumeration and declares nothing else.
 */
namespace Pridaren.Dom
{
    public enum ActuateType
    {
        /// <summary>
        /// Being first, this member has value zero and is the enum's default.
        /// </summary>
        OnLoad,
        OnRequest
    };
}
