/*
 * Loads store data and saves string data per Category, reporting results and any GSError through
 * callbacks.
 */
using System;

namespace SoltaVex.GenericStore
{
	public interface IStoreService
	{
		bool isRemote { get; }

		void Load(Action<GSSelectionType, LoadMethod, GSObject, GSError> onComplete);

		void Save(Category category, string data, Action<GSError> onComplete);
	}
}
