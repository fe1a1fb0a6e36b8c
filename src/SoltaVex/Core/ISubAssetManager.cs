namespace SoltaVex.Core
{
	/// <summary>
	/// An asset that owns sub-assets stored inside it. Adding and removing them happens only in the
	/// editor; in the game the interface marks the asset.
	/// </summary>
	public interface ISubAssetManager
	{
#if UNITY_EDITOR
		void AddManagedSubAssets();
		void RemoveManagedSubAssets();
#endif
	}
}
