/*
 * Sums output size over assets with Refs above zero, drops unreferenced assets and finds the first
 * asset that is equivalent to a given one.
 */
namespace Banks
{
	public class AssetList<T> : Pridaren.Collections.ListWithEvents<T>
		where T : IAsset
	{
		public int GetOutputSize(Platform platform)
		{
			int totalSize = 0;
			foreach (IAsset asset in this)
			{
				if (asset.Refs > 0)
				{
					totalSize += asset.GetSize(platform);
				}
			}
			return totalSize;
		}
		public void RemoveUnreferenced()
		{
			for (int i = 0; i < Count; ++i)
			{
				if (this[i].Refs == 0)
				{
					RemoveAt(i);
					// Steps back so the item that shifted into slot i is checked too; Refs of 0,
					// 0, 1 removes both zeros.
					--i;
				}
			}
		}
		public int IndexOfEquivalent(T other)
		{
			int i = 0;
			foreach (T asset in this)
			{
				if (asset.IsEquivalentTo(other))
				{
					return i;
				}
				++i;
			}
			return -1;
		}
		public bool ContainsEquivalent(T other)
		{
			return IndexOfEquivalent(other) >= 0;
		}
	}
}
