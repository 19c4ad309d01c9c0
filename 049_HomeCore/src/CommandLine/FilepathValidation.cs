using System.IO;

namespace Home.Core.CommandLine
{
    public interface IValidation
    {
        bool IsValid(string value);
    }

    /// <summary>
    /// The value is a well-formed file path: not empty and free of characters no path may hold.
    /// Whether the file exists is left to the caller, which may resolve it against its own folder.
    /// </summary>
    public class FilepathValidation : IValidation
    {
        public bool IsValid(string value)
        {
            return value.Trim().Length > 0 && value.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }
    }
}
