/*
 * Drives a card encoder through stdcall imports from CLock.dll behind the IAccessController
 * interface. Connect, Read, ReadAll and Write each make one native call, treat a return code of 0
 * as success, and otherwise throw an Exception whose message carries the code. Reads pass
 * fixed-size byte buffers for the native side to fill and decode them with Encoding.Default. Write
 * turns both dates into text with the format given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using log4net;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Lorraro.Pos.Access.CLock
{
    public class CLockAccessController : Api.Iface.IAccessController
    {
        #region Variables

        /// <summary>
        /// Static, so one logger keyed to this type is shared by every instance.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Passed unchanged to dv_connect on every Connect call.
        /// </summary>
        private readonly short _Beep;
        /// <summary>
        /// Applied to both Arrival and Departure in Write, for the log line and for the native call
        /// alike, so the logged dates match the dates sent.
        /// </summary>
        private readonly string _DateFormat;

        #endregion Variables

        #region External functions

        [DllImport("CLock.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static short dv_connect(short beep);

        [DllImport("CLock.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static short dv_disconnect();

        [DllImport("CLock.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static short dv_check_card();

        [DllImport("CLock.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static Int16 dv_verify_card(ref Int16 type);

        [DllImport("CLock.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static short dv_get_auth_code(byte[] auth);

        [DllImport("CLock.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static short dv_read_card(string auth, byte[] cardno, byte[] building, byte[] room, byte[] commdoors, byte[] arrival, byte[] departure);

        [DllImport("CLock.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static Int16 dv_write_card(string auth, string building, string room, string commdoors, string arrival, string departure);

        [DllImport("CLock.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static short dv_delete_card(byte[] room);

        #endregion

        #region Construction

        public CLockAccessController(Int16 Beep, string DateFormat)
        {
            _Beep = Beep;
            _DateFormat = DateFormat;
        }

        #endregion

        #region IAccessController

        public void Connect()
        {
            Int16 resp = dv_connect(_Beep);
            
            if (resp == 0)
                return;

            // Any nonzero code ends up here, and the code goes into the message so the caller can
            // see which failure occurred.
            throw new Exception(String.Format("Attempt to connect to CLock failed [{0}]", resp));
        }

        public void Disconnect()
        {
            // The return code is discarded, so a failed disconnect raises nothing.
            dv_disconnect();
        }

        public string Read(string Auth)
        {
            // GetString decodes the whole buffer, so any bytes the native call leaves at zero come
            // back as '\0' characters rather than a shorter string.
            byte[] CardNo = new byte[6];
            byte[] Building = new byte[2];
            byte[] Room = new byte[4];
            byte[] CommDoors = new byte[2];
            byte[] Arrival = new byte[19];
            byte[] Departure = new byte[19];

            // All six buffers must be supplied even though Read keeps only one of them.
            Int16 resp = dv_read_card(Auth, CardNo, Building, Room, CommDoors, Arrival, Departure);

            // We're only interest in the card number
            if (resp == 0)
                return Encoding.Default.GetString(CardNo);
            else
                throw new Exception(String.Format("Attempt to read from CLock failed [{0}]", resp));
        }

        /// <summary>
        /// On success, returns six strings in a fixed order: card number, building, room, common
        /// doors, arrival, departure. Each string is decoded from its full buffer, so the arrival
        /// and departure entries always span all 19 bytes.
        /// </summary>
        public List<string> ReadAll(string Auth)
        {
            byte[] CardNo = new byte[6];
            byte[] Building = new byte[2];
            byte[] Room = new byte[4];
            byte[] CommDoors = new byte[2];
            byte[] Arrival = new byte[19];
            byte[] Departure = new byte[19];

            Int16 resp = dv_read_card(Auth, CardNo, Building, Room, CommDoors, Arrival, Departure);

            if (resp == 0)
                return new List<string>() {
                    Encoding.Default.GetString(CardNo),
                    Encoding.Default.GetString(Building),
                    Encoding.Default.GetString(Room),
                    Encoding.Default.GetString(CommDoors),
                    Encoding.Default.GetString(Arrival),
                    Encoding.Default.GetString(Departure)
                };
            else
                throw new Exception(String.Format("Attempt to read from CLock failed [{0}]", resp));
        }

        public void Write(string Auth, string Building, string Room, string Doors, DateTime Arrival, DateTime Departure)
        {
            try
            {
                // Auth is logged only as NULL or ***, never as its value, while the other strings
                // appear as given.
                _log.Debug($"Writing data to card Auth=[{(Auth == null ? "NULL" : "***")}], Building=[{(Building == null ? "NULL" : Building)}], Room=[{(Room == null ? "NULL" : Room)}], Doors=[{(Doors == null ? "NULL" : Doors)}], Arrival=[{Arrival.ToString(_DateFormat)}], Departure=[{Departure.ToString(_DateFormat)}]]");

                // Both dates use the same _DateFormat call as the log line above.
                Int16 resp = dv_write_card(Auth, Building, Room, Doors, Arrival.ToString(_DateFormat), Departure.ToString(_DateFormat));

                if (resp == 0)
                    return;

                throw new Exception(String.Format("Attempt to write to CLock failed [{0}]", resp));
            }
            catch (Exception e)
            {
                // This catch sees both the nonzero-code exception thrown above and any exception
                // from formatting or the native call. It logs the exception, and the bare throw
                // then rethrows it with its original stack trace.
                _log.Error($"Attempt to write to CLock failed with error {e.ToString()}");
                throw;
            }
        }

        #endregion IAccessController
    }
}
