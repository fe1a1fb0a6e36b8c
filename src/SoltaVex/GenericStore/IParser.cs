using System.Collections.Generic;

namespace SoltaVex.GenericStore
{
    /// <summary>
    /// Turns stored data into the store's object tree and back.
    /// </summary>
    public interface IParser
    {
        GSObject RootDeserialize<T>(T data);

        Dictionary<string, object> RootSerialize(GSObject gsObject);
    }
}
