// Plays the COM client's part: creates KSoEllerix as a client of ProgId KSoEllerixBD.KSoEllerix
// would, logs in and makes each call once against the application server at HOST:PORT.
using System;
using System.Linq;
using KSoEllerixBD;

static class Example
{
    static string Show(object value)
    {
        return value is object[] items ? "{ " + string.Join(", ", items.Select(Show)) + " }" : Convert.ToString(value).Replace("\n", " | ");
    }

    /// <summary>
    /// Expects host, port, user and password in args[0] to args[3]; with fewer, indexing throws.
    /// Returns 1 when login fails and 0 after every call has been made once.
    /// </summary>
    static int Main(string[] args)
    {
        KSoEllerix server = new KSoEllerix();
        // The server address is set before any call, the same order ServerHost.Connect uses.
        server.Set_Appserver(args[0], args[1]);
        // owner is handed by ref to each AS_ call and never read here.
        object data, owner = null;
        string error;
        if (server.ProgramLogin(new object[] { args[2], args[3] }, out data, out error) != 0)
        {
            Console.WriteLine("ProgramLogin: " + error);
            return 1;
        }
        Console.WriteLine("ProgramLogin: " + Show(data));

        int result = server.EjecutarSQL(new object[] { "create table if not exists ejemplo(nombre, valor)" }, out data, out error);
        Console.WriteLine("EjecutarSQL create: " + result + " " + error);
        // The values after the statement fill @p1 to @p4 in order: "uno", 1, "dos", 2.
        result = server.EjecutarSQL(new object[] { "insert into ejemplo values (@p1, @p2), (@p3, @p4)", "uno", 1, "dos", 2 }, out data, out error);
        Console.WriteLine("EjecutarSQL insert: " + result + " " + error);
        result = server.EjecutarSQL(new object[] { "select nombre, valor from ejemplo" }, out data, out error);
        Console.WriteLine("EjecutarSQL select: " + result + " " + Show(data));

        int count;
        object parameters = DBNull.Value;
        // Count -1 asks for every row, and a null CommandText reads the whole "ejemplo" table, as
        // the AS_GetRecords tests expect.
        Console.WriteLine("AS_GetRecords: " + Show(server.AS_GetRecords("ejemplo", -1, out count, 0, null, ref parameters, ref owner)) + " (" + count + ")");
        // The delta carries one row per line, with the values of a row separated by tabs.
        Console.WriteLine("AS_ApplyUpdates: " + Show(server.AS_ApplyUpdates("ejemplo", "tres\t3\ncuatro\t4", -1, out count, ref owner)) + " (" + count + " errores)");
        Console.WriteLine("AS_GetProviderNames: " + Show(server.AS_GetProviderNames()));
        Console.WriteLine("AS_GetParams: " + Show(server.AS_GetParams("ejemplo", ref owner)));
        Console.WriteLine("AS_RowRequest: " + Show(server.AS_RowRequest("ejemplo", 1, 0, ref owner)));
        Console.WriteLine("AS_DataRequest: " + Show(server.AS_DataRequest("ejemplo", DBNull.Value)));
        // The value 10 is bound as @p1. After the call, parameters holds what the server sent
        // back, which the tests expect to be the number of rows affected.
        parameters = 10;
        server.AS_Execute("ejemplo", "update ejemplo set valor = valor * @p1", ref parameters, ref owner);
        Console.WriteLine("AS_Execute: " + Show(parameters));

        // Sets the company for this session, which Generic then returns after the user name.
        server.AsignaEmpresa(new object[] { "EMPRESA01" });
        result = server.Generic(new object[] { "a", "b" }, out data);
        Console.WriteLine("Generic: " + result + " " + Show(data));
        Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        server.ActualizarSalidas("PROG01");
        Console.WriteLine("ActualizarSalidas: hecho");
        server.BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "/x", "A", args[2], out data);
        Console.WriteLine("BuscarPathProgramaArreglo: " + Show(data));
        Console.WriteLine("GenerarRMT: " + server.GenerarRMT(new object[] { "r1", "r2" }));
        server.Dispose();
        return 0;
    }
}
