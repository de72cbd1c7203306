using System;
using System.Diagnostics;

namespace API_Example
{
    class Program
    {
        /// <summary>
        /// Initialize runs before Auth.ProgramInfo is read or any other Handler call is made. Keep
        /// that order when adding menu options.
        /// </summary>
        static void Main(string[] args)
        {
            //Initialize our Auth
            Auth.Handler.Initialize();

            //Check if it's in freemode, example:
            if (Auth.ProgramInfo.Freemode == "Enabled")
            {
                // Only a message is printed here. The menu below still runs whatever the freemode
                // value is.
                Console.WriteLine("This application is in freemode redirecting!");
            }

            //Let's show the user they can login or register, let's make our choice console.readline()
            Console.WriteLine("[1] Login");
            Console.WriteLine("[2] Register");
            Console.WriteLine("[3] Redeem");
            // Choices are compared as exact strings, so input with spaces or any other text
            // matches no branch and goes straight to the final ReadLine.
            Console.WriteLine("[4] Keybase | Login | Register | All-In-One");


            //We will want to get the user's output value which should be 1, 2, 3 or 4, this will show which value they pressed
            string option = Console.ReadLine();

            //All in One Key Reader Example
            if(option == "4")
            {
                //Lets clear
                Console.Clear();

                //Write
                Console.WriteLine("Key:");

                //Read the member's key, now lets do the login call...
                string Key = Console.ReadLine();

                //Login Return bool
                bool AllInOne = Auth.Handler.Login_Register_Redeem_With_Key(Key);

                //Login true 
                if (AllInOne == true)
                {
                    Console.WriteLine("Key is valid!");
                }
                else
                {
                    Console.WriteLine("Key is invalid!");
                }
            }

            //Login method
            if (option == "1")
            {
                //clear
                Console.Clear();

                //write
                Console.WriteLine("Username:");

                //Create a string to store our username and read it from the console
                string Username = Console.ReadLine();

                //write
                Console.WriteLine("Password:");

                //Create a string to store our password in the same style as the username.
                string Password = Console.ReadLine();

                bool login = Auth.Handler.Login(Username, Password);

                if (login == true)
                {
                    //Successfully logged in! Let's make the text colored green
                    Console.ForegroundColor = ConsoleColor.Green;
                    // The executable name is relative, so it is resolved from where the program
                    // runs. If Process.Start cannot start it, it throws, and the user info below
                    // is never printed.
                    Console.WriteLine("Successfully logged in!");


                    // Process
                    var prc = new Process();

                    // Start Info
                    prc.StartInfo.FileName = "myprogram.exe";

                    // Start the process.
                    prc.Start();

                    // Get process name and id.
                    Console.WriteLine("ID: {0} - Name: {1}", prc.Id, prc.ProcessName);

                    //Logger Example
                    Auth.Handler.Log("username", "action");

                    //Example
                    Console.WriteLine("Test Variable: " + Auth.Handler.GetVariable("variablesecrethere"));

                    //Show some user info
                    Console.WriteLine("Username: " + Auth.UserInfo.Username);
                    // These UserInfo fields are only read after Login has returned true.
                    Console.WriteLine("Email: " + Auth.UserInfo.Email);
                    Console.WriteLine("Expiry: " + Auth.UserInfo.Expiry);
                    Console.WriteLine("HWID: " + Auth.UserInfo.HWID);
                    Console.WriteLine("IP: " + Auth.UserInfo.IP);
                    Console.WriteLine("Rank: " + Auth.UserInfo.Rank);
                    Console.WriteLine("Version: " + Auth.ProgramInfo.Version);
                    Console.WriteLine("User Variable: " + Auth.UserInfo.Variable);

                    //Change the color back to white
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.Read();
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Failed to login!");
                    Console.Read();
                }
            }
            else if (option == "2") //Let's check if option is 2 this means the member wants to register instead 
            {
                //Same as login but for registration

                Console.Clear();
                Console.WriteLine("Username:");
                string RegisterUser = Console.ReadLine();
                Console.WriteLine("Password:");
                string RegisterPass = Console.ReadLine();
                Console.WriteLine("Email:");
                string RegisterEmail = Console.ReadLine();
                // Registration takes a license too. Register receives all four values in this
                // order.
                Console.WriteLine("License:");
                string RegisterLicense = Console.ReadLine();

                //This time let's just do the registration part
                bool registered = Auth.Handler.Register(RegisterUser, RegisterPass, RegisterEmail, RegisterLicense);
                if (registered == true)
                {
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine("Successfully registered!");
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.Read();
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Failed to register!");
                    Console.Read();
                }


            }
            else if (option == "3")
            {
                //Redeem a license to extend the subscription

                Console.Clear();
                Console.WriteLine("Username:");
                string RedeemUser = Console.ReadLine();
                Console.WriteLine("Password:");
                string RedeemPass = Console.ReadLine();
                Console.WriteLine("License:");
                string RedeemLicense = Console.ReadLine();

                // Redeeming needs the account's username and password as well as the license.
                bool extended = Auth.Handler.RedeemToken(RedeemUser, RedeemPass, RedeemLicense);
                if (extended == true)
                {
                    Console.ForegroundColor = ConsoleColor.Green;
                    Console.WriteLine("Successfully redeemed license & extended subscription!");
                    Console.ForegroundColor = ConsoleColor.White;
                    Console.Read();
                }
                else
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.WriteLine("Failed to redeem license!");
                    Console.Read();
                }
            }


            // Option 4 and unmatched input have no pause of their own and rely on this line. After
            // the other branches, Console.Read returns one character of the line and leaves the
            // rest buffered, so this ReadLine may return without waiting.
            Console.ReadLine(); //Let's just stop the program closing straight away.



        }
    }
}
