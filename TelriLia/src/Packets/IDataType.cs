using System;

namespace TelriLia.Packets
{
    /// <summary>
    ///     A data packet that names its own type
    /// </summary>
    public interface IDataType
    {
        Type MessageType { get; }
    }

    /// <summary>
    ///     A data packet that carries a key
    /// </summary>
    public interface IDataKey
    {
        string Key { get; set; }
    }
}
