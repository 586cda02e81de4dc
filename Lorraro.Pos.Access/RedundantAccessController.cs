/*
 * Implements IAccessController with no effect: Connect, Disconnect and Write do nothing, and Read
 * and ReadAll return null instead of card data, so callers must handle null.
 */
using System;
using System.Collections.Generic;

namespace Lorraro.Pos.Access
{
    public class RedundantAccessController : Api.Iface.IAccessController
    {
        public void Connect()
        {
        }

        public void Disconnect()
        {
        }

        public void Write(string Auth, string Building, string Room, string Doors, DateTime Arrival, DateTime Departure)
        {
        }

        public string Read(string Auth)
        {
            return null;
        }

        public List<string> ReadAll(string Auth)
        {
            return null;
        }
    }
}
