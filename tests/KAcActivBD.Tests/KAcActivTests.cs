using System;
using Xunit;

namespace KAcActivBD.Tests
{
    public class KAcActivTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;
        private object dataOut;
        private string error;

        public KAcActivTests(StandInServer server)
        {
            this.server = server;
        }

        [Fact]
        public void Connects_and_logs_in_with_the_servers_answer()
        {
            using (KAcActiv kactiv = server.Connect())
            {
                Assert.Equal(1, kactiv.ProgramLogin(new object[] { "ana", "otra" }, out dataOut, out error));
                Assert.Equal("Usuario o clave no valida", error);
                Assert.Equal(0, kactiv.ProgramLogin(new object[] { "ana", "secreta" }, out dataOut, out error));
                Assert.Equal("ana", ((object[])dataOut)[0]);
            }
        }
    }
}
