using System.Collections.Generic;

namespace TallaRio
{
    /// <summary>
    /// The model of a skin compiled at run time: whether its data changed, saving it, and its rows
    /// of a given type. It lives here because skins are compiled against TallaRio.dll only.
    /// </summary>
    public interface ISkinViewModel
    {
        bool HasChanged { get; }

        void Save();

        IEnumerable<T> GetCollection<T>();
    }
}
