using System;
using System.Collections.Generic;

namespace Lorraro.Pos.Api.Iface
{
    /// <summary>
    /// A card encoder as EzPosServer drives it: Connect, one Read, ReadAll or Write, Disconnect.
    /// </summary>
    public interface IAccessController
    {
        void Connect();

        void Disconnect();

        string Read(string Auth);

        List<string> ReadAll(string Auth);

        void Write(string Auth, string Building, string Room, string Doors, DateTime Arrival, DateTime Departure);
    }
}
