/*
 * Calls each KSoEllerix operation once through a logged-in client against the AppServer service
 * that the shared "server" collection fixture hosts. xUnit builds a new instance for each test, so
 * each test gets its own client and session, and Dispose closes it. The in-memory database is
 * shared by every test in the collection, so each test creates a table with its own name. Sql
 * sends a statement through EjecutarSQL and fails the test on an error.
 */
using System;
using System.IO;
using KSoEllerixBD;
using Xunit;

/// <summary>Each call once, through KSoEllerix against the stand-in, as a COM client calls it.</summary>
[Collection("server")]
public class CallTests : IDisposable
{
    readonly KSoEllerix client;
    /// <summary>
    /// Passed by ref to the AS_ calls; no test checks it.
    /// </summary>
    object owner = null;

    public CallTests(ServerHost server) { client = server.Client(); }

    public void Dispose() { client.Dispose(); }

    object[] Sql(string sql, params object[] values)
    {
        object[] input = new object[values.Length + 1];
        input[0] = sql;
        values.CopyTo(input, 1);
        object data;
        string error;
        // -1 is the error result of EjecutarSQL, as the next-but-one test shows.
        Assert.NotEqual(-1, client.EjecutarSQL(input, out data, out error));
        return (object[])data;
    }

    [Fact]
    public void EjecutarSQL_binds_the_values_and_returns_the_rows()
    {
        Sql("create table sql_t(a, b)");
        object data;
        string error;
        // For an insert the result is the number of rows affected, here 2.
        Assert.Equal(2, client.EjecutarSQL(new object[] { "insert into sql_t values (@p1, @p2), (@p3, @p4)", "x", 1, "y", 2 }, out data, out error));
        Assert.Equal(2, client.EjecutarSQL(new object[] { "select a, b from sql_t where b > @p1", 0 }, out data, out error));
        // Rows come back flattened one after another, and SQLite integers come back as long, so 1
        // becomes 1L.
        Assert.Equal(new object[] { "x", 1L, "y", 2L }, data);
    }

    [Fact]
    public void EjecutarSQL_returns_minus_1_and_the_message_on_an_SQL_error()
    {
        object data;
        string error;
        Assert.Equal(-1, client.EjecutarSQL(new object[] { "select * from no_existe" }, out data, out error));
        Assert.Contains("no_existe", error);
    }

    [Fact]
    public void AS_GetRecords_reads_at_most_Count_rows_of_the_provider()
    {
        Sql("create table rec_t(a, b)");
        Sql("insert into rec_t values (1, 'uno'), (2, 'dos'), (3, 'tres')");
        int recsOut;
        object parameters = DBNull.Value;
        // A tab separates values and a newline separates rows. Count 2 stops after two of the
        // three rows, and a null CommandText reads the provider's table.
        Assert.Equal("1\tuno\n2\tdos", client.AS_GetRecords("rec_t", 2, out recsOut, 0, null, ref parameters, ref owner));
        Assert.Equal(2, recsOut);
    }

    [Fact]
    public void AS_ApplyUpdates_inserts_the_delta_and_returns_DBNull_when_none_fail()
    {
        Sql("create table upd_t(a, b)");
        int errors;
        // The server returns null when no row fails, and the client is expected to hand that back
        // as DBNull.Value.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("upd_t", "x\t1\ny\t2", -1, out errors, ref owner));
        Assert.Equal(0, errors);
        // Delta values travel as text, so "1" is stored and read back as a string, not as 1L.
        Assert.Equal(new object[] { "x", "1", "y", "2" }, Sql("select a, b from upd_t"));
    }

    [Fact]
    public void AS_GetProviderNames_lists_the_tables()
    {
        // salidas is created when the server first opens, so it is always listed.
        Assert.Contains("salidas", ((string)client.AS_GetProviderNames()).Split('\n'));
    }

    [Fact]
    public void AS_GetParams_lists_the_columns_of_the_provider()
    {
        Sql("create table par_t(uno, dos)");
        // One column name per line, in the order the columns were declared.
        Assert.Equal("uno\ndos", client.AS_GetParams("par_t", ref owner));
    }

    [Fact]
    public void AS_RowRequest_returns_the_row()
    {
        Sql("create table row_t(a)");
        Sql("insert into row_t values ('primera'), ('segunda')");
        // Row is a rowid, and in a fresh table the second insert gets rowid 2.
        Assert.Equal("segunda", client.AS_RowRequest("row_t", 2, 0, ref owner));
    }

    [Fact]
    public void AS_DataRequest_with_DBNull_data_counts_the_rows()
    {
        Sql("create table dat_t(a)");
        Sql("insert into dat_t values (1), (2)");
        Assert.Equal(2L, client.AS_DataRequest("dat_t", DBNull.Value));
    }

    [Fact]
    public void AS_Execute_runs_the_command_with_its_parameter()
    {
        Sql("create table exe_t(a)");
        Sql("insert into exe_t values (1), (2), (3)");
        object parameters = 2;
        client.AS_Execute("exe_t", "delete from exe_t where a >= @p1", ref parameters, ref owner);
        // parameters is replaced by the number of rows affected: deleting 2 and 3 gives 2 and
        // leaves only 1.
        Assert.Equal(2, parameters);
        Assert.Equal(new object[] { 1L }, Sql("select a from exe_t"));
    }

    [Fact]
    public void Generic_with_DBNull_sends_one_empty_item()
    {
        object data;
        // DBNull is expected to go out as one empty item. The count is therefore 1, and data holds
        // the user, a null company (none set in this session) and "".
        Assert.Equal(1, client.Generic(DBNull.Value, out data));
        Assert.Equal(new object[] { ServerHost.User, null, "" }, data);
    }

    [Fact]
    public void AsignaEmpresa_sets_the_company_of_the_session()
    {
        client.AsignaEmpresa(new object[] { "EMP01" });
        object data;
        Assert.Equal(1, client.Generic(new object[] { "a" }, out data));
        Assert.Equal(new object[] { ServerHost.User, "EMP01", "a" }, data);
    }

    [Fact]
    public void BuscarFechaServidor_returns_the_server_time()
    {
        // A minute on either side allows for the call's round trip on the same machine.
        Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_records_the_exit_of_the_user()
    {
        client.ActualizarSalidas("SAL01");
        Assert.Equal(new object[] { ServerHost.User }, Sql("select usuario from salidas where programa = @p1", "SAL01"));
    }

    [Fact]
    public void BuscarPathProgramaArreglo_returns_a_path_for_each_program()
    {
        object data;
        client.BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "/p", "A", ServerHost.User, out data);
        Assert.Equal(new object[] { Path.Combine("Programas", "nomina.exe") + " /p", Path.Combine("Programas", "ventas.exe") + " /p" }, data);
    }

    [Fact]
    public void GenerarRMT_inserts_each_item()
    {
        Assert.Equal(2, client.GenerarRMT(new object[] { "rmt1", "rmt2" }));
        // Each insert affects one row, so the sum is 2. The filter keeps only rows that this user
        // wrote with the rmt prefix.
        Assert.Equal(new object[] { "rmt1", "rmt2" }, Sql("select valor from rmt where valor like 'rmt%' and usuario = @p1", ServerHost.User));
    }
}
