/*
 * Serializes read and write requests to an access controller, opening a fresh connection around
 * each one. Read and Write take a shared lock, call Connect, make one controller call, then call
 * Disconnect on both the success and exception paths, so no two requests on the same instance
 * overlap. Failures are logged and returned as a response whose Result is false instead of being
 * thrown to the caller. Start and Stop only write log messages; the start message includes the
 * file version of the assembly.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using log4net;

using Lorraro.Pos.Api.Iface;
using Lorraro.Pos.Model.Access;

namespace Lorraro.Pos.Server.Server
{
    public class EzPosServer : IEzPosServer
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly IAccessController _AccessController;
        /// <summary>
        /// Lock object shared by Read and Write, so one request's connect, call and disconnect
        /// sequence cannot interleave with another's.
        /// </summary>
        private readonly object            _KeyLocker;

        public EzPosServer(IAccessController AccessController)
        {
            _KeyLocker        = new object();
            _AccessController = AccessController;
        }

        public void Start()
        {
            // Any exception, including one from reading the version info, is logged and swallowed,
            // so Start does not throw.
            try
            {
                // Start POS-controller
                _log.Debug("MidaLia POS is STARTING");

                // GetExecutingAssembly returns the assembly that contains this class, so the
                // version logged is that assembly's file version resource.
                FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
                _log.Debug(string.Format("MidaLia POS is STARTED (Version: {0})", fileVersionInfo.FileVersion));

            }
            catch (Exception Ex)
            {
                _log.Error(string.Format("Starting MidaLia POS failed with error {0}", Ex.ToString()));
            }
        }

        public void Stop()
        {
            // Nothing is released here, because each request has already disconnected before it
            // returns.
            try
            {
                // Stop POS -controller
                _log.Debug("MidaLia POS is STOPPING");

                _log.Debug("MidaLia POS is STOPPED");

            }
            catch (Exception Ex)
            {
                _log.Error(string.Format("Stopping MidaLia POS failed with error {0}", Ex.ToString()));
            }
        }

        public EzAccessResponse Read(EzAccess Access)
        {
            lock (_KeyLocker)
            {
                try
                {
                    // When the connection cannot be opened, Connect has already logged the error
                    // and no Disconnect is attempted.
                    if (!Connect()) return new EzAccessResponse() { Result = false };


                    // The card number is whatever the controller reads for the request's Auth
                    // value.
                    string CardNo = _AccessController.Read(Access.Auth);

                    _log.Debug("Read successfull");

                    Disconnect();

                    return new EzAccessResponse() { Result = true, CardNo = CardNo };
                }
                catch (Exception Ex)
                {
                    // Disconnect catches and logs its own errors, so calling it here cannot
                    // replace the original exception, which is logged next.
                    Disconnect();

                    _log.Error(string.Format("Read Tag for Auth=[{0}] failed with error {1}", Access.Auth, Ex.ToString()));
                    return new EzAccessResponse() { Result = false };
                }
            }
        }

        public EzAccessResponse Write(EzAccess Access)
        {
            lock (_KeyLocker)
            {
                try
                {
                    string Auth      = Access.Auth;
                    // Missing building, room and doors values are passed to the controller as
                    // empty strings, while Auth, Arrival and Departure are passed unchanged.
                    string Building  = Access.Building ?? string.Empty;
                    string Room      = Access.Room ?? string.Empty;
                    string Doors     = Access.Doors ?? string.Empty;

                    if (!Connect()) return new EzAccessResponse() { Result = false };

                    _AccessController.Write(Auth, Building, Room, Doors, Access.Arrival, Access.Departure);

                    _log.Debug("Write successfull");

                    Disconnect();

                    return new EzAccessResponse() { Result = true };
                }
                catch (Exception Ex)
                {
                    Disconnect();

                    _log.Error(string.Format("Attempt to write to CLock failed with error {0}", Ex.ToString()));
                    return new EzAccessResponse() { Result = false };
                }
            }
        }

        /// <summary>
        /// Returns false instead of throwing, so callers can send back a failed response without
        /// entering their catch block.
        /// </summary>
        private bool Connect()
        {
            try
            {
                _log.Debug("Connecting...");

                _AccessController.Connect();

                _log.Debug("Connected");
                return true;
            }
            catch (Exception Ex)
            {
                _log.Error(string.Format("Connecting failed with error {0}", Ex.ToString()));
            }
            return false;
        }

        /// <summary>
        /// Both callers ignore this result, so a failed disconnect is only logged and does not
        /// change the response's Result.
        /// </summary>
        private bool Disconnect()
        {
            try
            {
                _log.Debug("Disconnecting...");

                _AccessController.Disconnect();

                _log.Debug("Disconnected");
                return true;
            }
            catch (Exception Ex)
            {
                _log.Error(string.Format("Disconnecting failed with error {0}", Ex.ToString()));
            }
            return false;
        }


    }
}
