/*
 * Defines a loadable sound bank that lists its sounds and finds one by name, with each sound
 * exposing a name and a hidden flag.
 */
namespace SceneInterfaces.Sound.SCREAM
{
    public interface IBank
    {
        void Load( string filename );
        System.Collections.Generic.List<ISound> Sounds { get; }
        ISound GetSoundByName( string name );
    }

    public interface ISound
    {
        bool Hidden { get; }
        string Name { get; }
    }
}
