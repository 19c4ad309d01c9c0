using System.Collections.Generic;

namespace Home.Project
{
	public class ProjectWalker : IProjectWalker
	{
		/// <summary>
		/// Gets every node including itself in the tree and returns an array containing the nodes
		/// where a node is of the parameterised type
		/// </summary>
		/// <typeparam name="T">The type of Node to return</typeparam>
		/// <param name="parentNode">The node to start traversing the tree from</param>
		/// <returns>An array of the requested node type</returns>
		public Node[] GetNodesOfType<T>(Node parentNode)
		{
			List<Node> list = new List<Node>();

			IEnumerator<Node> itor = parentNode.GetDepthFirstEnumerator();
			while (itor.MoveNext())
			{
				// The "is T" test also matches subclasses of T.
				if (itor.Current is T)
				{
					list.Add(itor.Current);
				}
			}

			return list.ToArray();
		}

		public Node[] GetNodesOfTypes<T,K>(Node parentNode)
		{
			List<Node> nodes = new List<Node>();
			// Nodes of both types are listed once per match, so a node that is both T and K
			// appears twice.
			nodes.AddRange(GetNodesOfType<T>(parentNode));
			nodes.AddRange(GetNodesOfType<K>(parentNode));
			return nodes.ToArray();
		}
	}
}
