using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace API_Example.Tests
{
    //Runs the built program as a user does, against the licence server's stand-in
    public class ProgramTests
    {
        //A loopback port where nothing listens
        static int FreePort()
        {
            // Binding port 0 makes the system choose an unused port, which is read back and then
            // released.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static ProcessStartInfo Dotnet(string arguments)
        {
            // Both dlls are looked for beside the test assembly, and the streams are redirected so
            // tests can type input and read output.
            return new ProcessStartInfo("dotnet", arguments) { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true };
        }

        //Type the input into API_Example and return what it printed
        static string RunExample(int port, string input)
        {
            ProcessStartInfo info = Dotnet("API_Example.dll");
            info.Environment["AUTH_URL"] = $"http://127.0.0.1:{port}/";
            using Process example = Process.Start(info);
            example.StandardInput.Write(input);
            // Closing input signals to the example that no more input is coming.
            example.StandardInput.Close();
            // Reads until the example closes its output, and WaitForExit then fails the test if
            // the example has not ended within 30 seconds.
            string output = example.StandardOutput.ReadToEnd();
            Assert.True(example.WaitForExit(30000));
            return output;
        }

        //Start the stand-in, wait until it listens, run API_Example against it, then stop it
        static string RunWithServer(string settings, string input)
        {
            int port = FreePort();
            using Process server = Process.Start(Dotnet($"LicenceServer.dll --urls http://127.0.0.1:{port} {settings}"));
            try
            {
                string line;
                do
                {
                    line = server.StandardOutput.ReadLine();
                    // A null line means the server ended its output before listening, which fails
                    // the test instead of looping forever.
                    Assert.NotNull(line);
                }
                while (!line.Contains("Now listening on"));
                return RunExample(port, input);
            }
            finally
            {
                // Killing the server in finally stops it even when an assertion throws.
                server.Kill();
            }
        }

        static void AssertInOrder(string output, params string[] lines)
        {
            int at = 0;
            foreach (string line in lines)
            {
                // Each search starts after the previous match, so lines must appear in order
                // without overlap: with output "ab" and lines "ab", "b", the first is found at 0,
                // at becomes 2, and "b" is not found.
                int found = output.IndexOf(line, at);
                Assert.True(found >= 0, $"\"{line}\" not printed in order in:\n{output}");
                at = found + line.Length;
            }
        }

        [Fact]
        public void Login_without_a_server_says_it_cant_reach_it_and_fails()
        {
            // Nothing listens on the fresh port, so the request fails to connect; the input picks
            // menu item 1, then gives a username and password.
            string output = RunExample(FreePort(), "1\nalice\nsecret\n");
            AssertInOrder(output, "Could not reach the licence server", "Failed to login!");
        }

        [Fact]
        public void Start_in_freemode_says_so_and_shows_the_menu()
        {
            string output = RunWithServer("--Freemode Enabled", "");
            AssertInOrder(output, "This application is in freemode redirecting!", "[1] Login", "[2] Register", "[3] Redeem", "[4] Keybase | Login | Register | All-In-One");
        }

        [Fact]
        public void Login_is_refused()
        {
            string output = RunWithServer("", "1\nalice\nsecret\n");
            // Without --Freemode, the server answers "Disabled".
            Assert.DoesNotContain("freemode", output);
            AssertInOrder(output, "The licence server refused login for alice.", "Failed to login!");
        }

        [Fact]
        public void Register_is_refused()
        {
            string output = RunWithServer("", "2\nbob\nsecret\nbob@example.com\nLICENSE-1\n");
            AssertInOrder(output, "The licence server refused register for bob.", "Failed to register!");
        }

        [Fact]
        public void Redeem_is_refused()
        {
            string output = RunWithServer("", "3\ncarol\nsecret\nLICENSE-2\n");
            AssertInOrder(output, "The licence server refused redeem for carol.", "Failed to redeem license!");
        }

        [Fact]
        public void Key_is_refused_for_login_and_register()
        {
            string output = RunWithServer("", "4\nKEY-123\n");
            // Both refusals appear because Register is tried only after Login fails.
            AssertInOrder(output, "The licence server refused login for KEY-123.", "The licence server refused register for KEY-123.", "Key is invalid!");
        }
    }
}
