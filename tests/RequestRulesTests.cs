using System.Linq;
using Welvalin.GameServer;
using Xunit;

namespace Welvalin.Tests
{
    // What every request of the game rests on, seen from a recording endpoint.
    public class RequestRulesTests
    {
        [Fact]
        public void AReplyWithoutCode200IsAnErrorAndStartUpGoesOffline()
        {
            using var endpoint = new Recorder { Answer = path => ("{\"data\":{\"MainParam\":[]}}", null) };

            Play.Start(endpoint.Url, Play.NewDir());

            Assert.EndsWith("/download/c_mainparam", Assert.Single(endpoint.Seen).Path);
            Assert.True(Play.OnMap(1));
        }

        [Fact]
        public void RequestsAreSignedAndCarryTheSavedToken()
        {
            using var endpoint = new Recorder
            {
                Answer = path => path.EndsWith("/sign-up")
                    ? ("{\"code\":200,\"actions\":[\"save-token\",\"save-auth_id\"],\"auth_id\":\"A1\",\"support_id\":\"S1\"}", "_req_struct_token=T1; Path=/")
                    : ("{\"code\":200}", "_req_struct_token=other; Path=/")
            };

            Play.Start(endpoint.Url, Play.NewDir(), "device-r");

            var signUp = endpoint.Seen.Single(s => s.Path.EndsWith("/sign-up"));
            Assert.Equal(Server.Sha256Hex("device-r" + "sign-up" + Server.DefaultApiKey), signUp.Signature);
            var auth = endpoint.Seen.Single(s => s.Path.EndsWith("/auth"));
            Assert.Equal(Server.Sha256Hex("A1" + "auth" + Server.DefaultApiKey), auth.Signature);
            Assert.Contains("_req_struct_token=T1", auth.Cookie);
        }
    }
}
