/*
 * Contract for collecting tree nodes of one or two given types.
 */
namespace Home.Project
{
	public interface IProjectWalker
	{
		Node[] GetNodesOfType<T>(Node parentNode);
		Node[] GetNodesOfTypes<T,K>(Node parentNode);
	}
}
