/*
 * Gives a grain one counted reference to an IAsset. The Asset setter moves the reference count
 * from the old asset to the new one, and both Dispose and SwapRefs go through that setter.
 */
using Pridaren.Editors.PropertyEditing;

namespace Banks
{
	public abstract class AssetGrain : AudibleGrain
	{
		protected AssetGrain() {}

		public override void Dispose()
		{
			if (Asset != null)
				this.Asset = null;
		}

		public override bool HasRef(IAsset asset)
		{
			return object.ReferenceEquals(Asset, asset);
		}

		public override void SwapRefs(IAsset oldAsset, IAsset newAsset)
		{
			if (object.ReferenceEquals(Asset, oldAsset))
				this.Asset = newAsset;
		}

		public IAsset Asset
		{
			get { return m_asset; }
			set
			{
				// Assigning the same asset again is skipped, so its reference count is not raised
				// twice.
				if (!object.ReferenceEquals(m_asset, value))
				{
					if (m_asset != null)
						m_asset.RemoveRef();
					if (value != null)
						value.AddRef();
					SetProperty("Asset", ref m_asset, value);
				}
			}
		}

		private IAsset m_asset;
	}
}
