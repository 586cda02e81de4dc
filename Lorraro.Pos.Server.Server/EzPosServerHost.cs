/*
 * Publishes an IEzPosServer through a Spring.NET service host and forwards the same interface to a
 * wrapped implementation. Start starts the inner server before it opens the host, and Stop closes
 * the host before it stops the inner server, so the host is open only while the inner server is
 * started. Read and Write forward directly and turn any exception into a logged null response.
 */
using System;
using System.Reflection;
using log4net;
using Spring.ServiceModel;

using Lorraro.Pos.Api.Iface;
using Lorraro.Pos.Model.Access;

namespace Lorraro.Pos.Server.Server
{
    public class EzPosServerHost : IEzPosServer
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        private readonly IEzPosServer       _EzPosServer;
        /// <summary>
        /// Null while stopped, so repeated Start or Stop calls return at once without acting.
        /// </summary>
        private SpringServiceHost           _Service;

        public EzPosServerHost(IEzPosServer EzPosServer)
        {
            _EzPosServer = EzPosServer;
            _Service     = null;
        }

        public void Start()
        {
            lock (this)
            {
                if (_Service != null) return;

                _EzPosServer.Start();

                _Service = new SpringServiceHost("EzPosServer");
                _Service.Open();
            }
        }

        public void Stop()
        {
            lock (this)
            {
                if (_Service == null) return;

                _Service.Close();
                _Service = null;

                _EzPosServer.Stop();
            }
        }

        public EzAccessResponse Read(EzAccess Access)
        {
            try
            {
                return _EzPosServer.Read(Access);
            }
            catch (Exception Ex)
            {
                _log.Error(string.Format("Attempt to read from CLock failed with error {0}", Ex.ToString()));
                // When the inner server throws, callers get null rather than a response whose
                // Result is false.
                return null;
            }
        }

        public EzAccessResponse Write(EzAccess Access)
        {
            try
            {
                return _EzPosServer.Write(Access);
            }
            catch (Exception Ex)
            {
                _log.Error(string.Format("Attempt to write to CLock failed with error {0}", Ex.ToString()));
                return null;
            }
        }


    }
}
