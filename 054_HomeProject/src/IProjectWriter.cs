/*
 * Contract for saving a Project; implementations decide where it goes.
 */
namespace Home.Project
{
	public interface IProjectWriter
	{
		void Save(Project prj);
	}
}
