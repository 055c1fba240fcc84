// Ejemplo: hace el papel del cliente de escritorio que crea la clase COM KNmRetceBD.KNmRetce.
// Uso: dotnet run --project example -- <servidor> <puerto> <usuario>
using System;

using KNmRetceBD;

using (KNmRetce server = new KNmRetce())
{
    server.Set_Appserver(args[0], args[1]);
    object dataOut;
    string error;
    int login = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
    Console.WriteLine("ProgramLogin: " + login + " " + error);

    object ownerData = "";
    int errorCount;
    server.AS_ApplyUpdates("Empleados", new object[] { 1, "Ana" }, 0, out errorCount, ref ownerData);

    int recsOut;
    object parameters = DBNull.Value;
    object[] rows = (object[])server.AS_GetRecords("Empleados", 0, out recsOut, 0, "", ref parameters, ref ownerData);
    Console.WriteLine("AS_GetRecords: " + recsOut + " registro(s)");
    foreach (object[] row in rows)
        Console.WriteLine("  " + string.Join(", ", row));
}
