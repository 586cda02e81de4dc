/*
 * Serializable property bag that pairs auth, building, room and doors strings with arrival and
 * departure times.
 */
using System;

namespace Lorraro.Pos.Model.Access
{
    [Serializable]
    public class EzAccess
    {
        public string Auth { get; set; }
        public string Building { get; set; }
        public string Room { get; set; }
        public string Doors { get; set; }
        public DateTime Arrival { get; set; }
        public DateTime Departure { get; set; }
    }
}
