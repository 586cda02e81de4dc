/*
 * Runs the host that Program.CreateHost builds and calls it through a client channel. The channel
 * uses BasicHttpBinding and the first endpoint address configured under
 * system.serviceModel/services. Run stops the host even when the call throws, because every test
 * uses that same address. ServiceTests covers the Redundant controller: answers, a repeated Start,
 * Stop and null requests.
 */
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using Xunit;

using Lorraro.Pos.Api.Iface;
using Lorraro.Pos.Model.Access;
using Lorraro.Pos.Server.Server;

// The tests share the configured endpoint's port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Lorraro.Pos.Tests
{
    internal static class Service
    {
        /// <summary>
        /// Starts the host as the program's start joins it, calls the configured endpoint, stops.
        /// </summary>
        public static void Run(string AccessController, Action<IEzPosServer> Call)
        {
            // CreateHost registers the host under "EzPosServer", replacing whatever an earlier
            // test registered.
            EzPosServerHost Host = Program.CreateHost(AccessController);
            Host.Start();
            try
            {
                Call(Channel());
            }
            finally
            {
                // Stopping in finally frees the port for the next test even when an assertion
                // fails.
                Host.Stop();
            }
        }

        public static IEzPosServer Channel()
        {
            ServicesSection Section = (ServicesSection)ConfigurationManager.GetSection("system.serviceModel/services");
            // The client always builds a BasicHttpBinding, so the first configured endpoint must
            // use a binding it can talk to.
            return ChannelFactory<IEzPosServer>.CreateChannel(new BasicHttpBinding(), new EndpointAddress(Section.Services[0].Endpoints[0].Address));
        }
    }

    public class ServiceTests
    {
        [Fact]
        public void WriteThenReadAnswerResultTrue()
        {
            Service.Run("Redundant", Server =>
            {
                Assert.True(Server.Write(new EzAccess { Auth = "A", Building = "01", Room = "0101", Doors = "01", Arrival = DateTime.Today, Departure = DateTime.Today.AddDays(1) }).Result);

                EzAccessResponse Response = Server.Read(new EzAccess { Auth = "A" });
                Assert.True(Response.Result);
                // The Redundant controller answers Result true but gives no card number.
                Assert.Null(Response.CardNo);
            });
        }

        [Fact]
        public void SecondStartDoesNothingAndStopClosesTheEndpoint()
        {
            EzPosServerHost Host = Program.CreateHost("Redundant");
            Host.Start();
            // A second Start is expected to do nothing and not throw.
            Host.Start();
            Assert.True(Service.Channel().Read(new EzAccess { Auth = "A" }).Result);

            Host.Stop();
            // Once the host is stopped, the endpoint no longer answers and the call fails with a
            // CommunicationException.
            Assert.ThrowsAny<CommunicationException>(() => Service.Channel().Read(new EzAccess { Auth = "A" }));
        }

        [Fact]
        public void NullRequestReadAnswersNullAndWriteResultFalse()
        {
            Service.Run("Redundant", Server =>
            {
                // A null request gets a null response from Read, but Write still answers with
                // Result false.
                Assert.Null(Server.Read(null));
                Assert.False(Server.Write(null).Result);
            });
        }
    }
}
