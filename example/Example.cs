// A client program's part: mono Example.exe HOST PORT USER PASSWORD [SQL...]
using System;
using KNmRcnarBD;

class Example
{
    static int Main(string[] args)
    {
        KNmRcnar server = new KNmRcnar();
        server.Set_Appserver(args[0], args[1]);
        object login;
        string error;
        // A return of 1 is a failed sign-in, and its reason is in error.
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out login, out error) == 1)
        {
            Console.WriteLine(error);
            return 1;
        }
        Console.WriteLine(server.BuscarFechaServidor());
        for (int i = 4; i < args.Length; i++)
        {
            object rows;
            // Each argument after the password runs as one SQL statement with no parameter values;
            // a failure prints its message and the loop goes on.
            if (server.EjecutarSQL(new object[] { args[i] }, out rows, out error) == 1)
                Console.WriteLine(error);
            // Each row is an object[] of column values.
            foreach (object[] row in (object[])rows)
                Console.WriteLine(string.Join(" | ", row));
        }
        server.Dispose();
        return 0;
    }
}
