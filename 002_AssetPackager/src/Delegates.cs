/*
 * Callback types for progress messages and completion of the asset-finding and archive-writing
 * stages.
 */
namespace AssetPackager
{
    public delegate void OnArchiveWriteCompletedDelegate();
    public delegate void OnArchiveWriteProgressDelegate(string msg);
    public delegate void OnAssetFindCompletedDelegate();
    public delegate void OnAssetFindProgressDelegate(string msg);
}
