/*
 * Each public call in Handler goes through Post, which sends a form-encoded request carrying a
 * "type" field and the machine name as "hwid", blocks for the reply, and returns the parsed JSON
 * only when its "result" is "success". Initialize fills ProgramInfo from the start reply, and
 * Login copies the user's fields into UserInfo and replaces the variable table that GetVariable
 * reads. All state is static and shared, so GetVariable returns null for every name until a Login
 * succeeds. Refusals print the server's message, and unreachable servers print a notice; both come
 * back to callers as false or null.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;

namespace Auth
{
    public static class ProgramInfo
    {
        public static string Freemode;
        public static string Version;
    }

    public static class UserInfo
    {
        public static string Username;
        public static string Email;
        public static string Expiry;
        public static string HWID;
        public static string IP;
        public static string Rank;
        public static string Variable;
    }

    public static class Handler
    {
        //The licence server's address is a setting
        static readonly string Url = Environment.GetEnvironmentVariable("AUTH_URL") ?? "http://localhost:5111/";
        /// <summary>
        /// One client is shared by every request.
        /// </summary>
        static readonly HttpClient Client = new HttpClient();
        /// <summary>
        /// Empty until a successful Login replaces the whole table.
        /// </summary>
        static Dictionary<string, string> Vars = new Dictionary<string, string>();

        public static void Initialize()
        {
            // On a refused or unreachable start, ProgramInfo keeps its previous values, which are
            // null at first.
            JsonElement? reply = Post("start");
            if (reply != null)
            {
                ProgramInfo.Version = reply.Value.GetProperty("version").GetString();
                ProgramInfo.Freemode = reply.Value.GetProperty("freemode").GetString();
            }
        }

        public static bool Login(string username, string password)
        {
            JsonElement? reply = Post("login", "username", username, "password", password);
            if (reply == null)
            {
                return false;
            }

            //Keep what the server knows of the user
            JsonElement user = reply.Value;
            UserInfo.Username = user.GetProperty("username").GetString();
            UserInfo.Email = user.GetProperty("email").GetString();
            UserInfo.Expiry = user.GetProperty("expiry").GetString();
            UserInfo.HWID = user.GetProperty("hwid").GetString();
            UserInfo.IP = user.GetProperty("ip").GetString();
            UserInfo.Rank = user.GetProperty("rank").GetString();
            UserInfo.Variable = user.GetProperty("variable").GetString();
            Vars = user.GetProperty("vars").Deserialize<Dictionary<string, string>>();
            return true;
        }

        public static bool Register(string username, string password, string email, string license)
        {
            return Post("register", "username", username, "password", password, "email", email, "license", license) != null;
        }

        //Redeem a license to extend the subscription
        public static bool RedeemToken(string username, string password, string license)
        {
            return Post("redeem", "username", username, "password", password, "license", license) != null;
        }

        //The key is username, password and license at once
        public static bool Login_Register_Redeem_With_Key(string key)
        {
            // Login runs first, and Register is sent only if it fails, with the key in all four
            // fields; a successful Register does not log in.
            return Login(key, key) || Register(key, key, key, key);
        }

        public static void Log(string username, string action)
        {
            Post("log", "username", username, "action", action);
        }

        public static string GetVariable(string name)
        {
            // An unknown name gives null rather than throwing.
            return Vars.TryGetValue(name, out string value) ? value : null;
        }

        //Post a form of names and values to the server, return its reply when it is success
        static JsonElement? Post(string type, params string[] fields)
        {
            // Fields passed later with the same name overwrite these two entries.
            var form = new Dictionary<string, string> { ["type"] = type, ["hwid"] = Environment.MachineName };
            // Fields come as name, value pairs: Post("log", "username", "u", "action", "a") adds
            // username=u and action=a.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }

            // Only HttpRequestException is caught below, so a parse error or a missing "result"
            // property reaches the caller.
            try
            {
                // This blocks the calling thread, and the status code is not checked; only the
                // body decides success.
                HttpResponseMessage response = Client.PostAsync(Url, new FormUrlEncodedContent(form)).GetAwaiter().GetResult();
                JsonElement reply = JsonDocument.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult()).RootElement;
                if (reply.GetProperty("result").GetString() == "success")
                {
                    return reply;
                }
                // Any other result is reported by its message and yields null.
                Console.WriteLine(reply.GetProperty("message").GetString());
            }
            catch (HttpRequestException)
            {
                Console.WriteLine("Could not reach the licence server at " + Url);
            }
            return null;
        }
    }
}
