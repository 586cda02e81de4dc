/*
 * Tests the CLock controller against a card kept in a temporary file, whose path is put into the
 * CLOCK_CARD environment variable. The constructor and Dispose give each test its own file and
 * clear it away afterwards. Two tests go through the hosted service that Service.Run starts, and
 * one calls the controller directly.
 */
using System;
using System.Configuration;
using System.IO;
using Xunit;

using Lorraro.Pos.Access.CLock;
using Lorraro.Pos.Model.Access;

namespace Lorraro.Pos.Tests
{
    /// <summary>
    /// The CLock controller on the encoder's stand-in, whose card is the file that CLOCK_CARD names.
    /// </summary>
    public class CLockTests : IDisposable
    {
        /// <summary>
        /// GetTempFileName creates an empty file, so a card exists when each test starts; a test
        /// that needs no card deletes it.
        /// </summary>
        private readonly string _Card = Path.GetTempFileName();
        /// <summary>
        /// Expected dates use the same DateFormat setting the controller is built with, so they
        /// match what Write puts on the card.
        /// </summary>
        private readonly string _DateFormat = ConfigurationManager.AppSettings["DateFormat"];

        public CLockTests()
        {
            // xUnit builds a new instance for each test, so every test gets a fresh file and
            // variable.
            Environment.SetEnvironmentVariable("CLOCK_CARD", _Card);
        }

        public void Dispose()
        {
            // Clearing the variable keeps later tests from seeing the path of a deleted file.
            Environment.SetEnvironmentVariable("CLOCK_CARD", null);
            File.Delete(_Card);
        }

        [Fact]
        public void WriteThenReadOverTheService()
        {
            // The card starts holding only the card number line.
            File.WriteAllText(_Card, "123456\n");
            DateTime Arrival = new DateTime(2026, 12, 13, 14, 0, 0), Departure = Arrival.AddDays(2);
            string[] Dates = { Arrival.ToString(_DateFormat), Departure.ToString(_DateFormat) };

            Service.Run("CLock", Server =>
            {
                Assert.True(Server.Write(new EzAccess { Auth = "A", Building = "01", Room = "0101", Doors = "01", Arrival = Arrival, Departure = Departure }).Result);
                // Six lines are expected after the write: the kept card number, then building,
                // room, doors, arrival and departure.
                Assert.Equal(new[] { "123456", "01", "0101", "01", Dates[0], Dates[1] }, File.ReadAllLines(_Card));

                EzAccessResponse Response = Server.Read(new EzAccess { Auth = "A" });
                Assert.True(Response.Result);
                Assert.Equal("123456", Response.CardNo);

                Assert.True(Server.Write(new EzAccess { Auth = "A", Arrival = Arrival, Departure = Departure }).Result);
                // With no building, room or doors in the request, those three lines are expected
                // empty while the dates are still written.
                Assert.Equal(new[] { "123456", "", "", "", Dates[0], Dates[1] }, File.ReadAllLines(_Card));
            });
        }

        [Fact]
        public void ReadAllReturnsTheSixFieldsInOrder()
        {
            // Fixed date strings here: ReadAll is expected to hand back the stored lines
            // unchanged.
            string[] Fields = { "123456", "01", "0101", "01", "2026-12-13 14:00:00", "2026-12-15 11:00:00" };
            File.WriteAllLines(_Card, Fields);
            CLockAccessController Controller = new CLockAccessController(Int16.Parse(ConfigurationManager.AppSettings["Beep"]), _DateFormat);

            Controller.Connect();
            Assert.Equal(Fields, Controller.ReadAll("A"));
            Controller.Disconnect();
        }

        [Fact]
        public void NoCardOrNoEncoderAnswersResultFalse()
        {
            // A missing file stands for no card on the encoder.
            File.Delete(_Card);

            Service.Run("CLock", Server =>
            {
                Assert.False(Server.Read(new EzAccess { Auth = "A" }).Result);
                Assert.False(Server.Write(new EzAccess { Auth = "A" }).Result);

                // With no CLOCK_CARD there is no encoder; both cases are expected to answer Result
                // false rather than fault the call.
                Environment.SetEnvironmentVariable("CLOCK_CARD", null);
                Assert.False(Server.Read(new EzAccess { Auth = "A" }).Result);
                Assert.False(Server.Write(new EzAccess { Auth = "A" }).Result);
            });
        }
    }
}
