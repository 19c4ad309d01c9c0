/*
 * Contract for loading a Project from a path and counting load errors.
 */
namespace Home.Project
{
	public interface IProjectReader
	{
		Project Read(string projectPath);
		bool HasErrors
		{
			get;
		}
		int ErrorCount
		{
			get;
		}
    }
}
