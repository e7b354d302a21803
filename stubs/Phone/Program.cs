// Stand-in for the phone: starts the app and reads the user's actions from standard input, one a line.
using System;

namespace CarTracking.Phone
{
    public static class Program
    {
        public static void Main()
        {
            var phone = new Phone();
            phone.Start();
            string line;
            while (phone.Running && (line = Console.ReadLine()) != null)
                phone.Execute(line);
            if (phone.Running) phone.Execute("exit");
        }
    }
}
