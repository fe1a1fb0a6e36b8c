using System;

namespace SoltaVex.Services.AssetManagement
{
	/// <summary>
	/// Concrete CharacterData reference loaded from Resources, so Unity can serialize it as a field.
	/// </summary>
	[Serializable]
	public class ResourcesReferenceCharacter : ResourcesReference<CharacterData> 
	{

	}
}
