// Stands in for the register's (Counterpoint's) main window: run inside
// `xterm -T "NCR Counterpoint - Station: D1 Store: S1" -e mono Register.exe CONNECTION STORE STATION KEYLOG`.
// Each key it receives is what the register's hold/recall button does to the connector's tables: the
// station's ticket in progress (its newest PS_DOC_HDR row) is written again, so its lorlaVelCarts row and
// lines get IsUpdated=1 (and the lines a new row version); then the key is appended to KEYLOG.
using System;
using System.Data.SqlClient;
using System.IO;

static class Register
{
    static void Main(string[] a)
    {
        const string ticket = "(SELECT MAX(DOC_ID) FROM PS_DOC_HDR WHERE STR_ID=@s AND STA_ID=@d)";
        Console.WriteLine($"Counterpoint stand-in, store {a[1]} station {a[2]}: each key rewrites the held cart.");
        File.AppendAllText(a[3], "");
        while (true)
        {
            var k = Console.ReadKey(true);
            using (var c = new SqlConnection(a[0]))
            {
                c.Open();
                foreach (var sql in new[] { $"UPDATE lorlaVelCarts SET IsUpdated=1 WHERE DocId={ticket}",
                    $"UPDATE lorlaVelCartLines SET IsUpdated=1 WHERE CartUid IN (SELECT CartUid FROM lorlaVelCarts WHERE DocId={ticket})" })
                    using (var cmd = new SqlCommand(sql, c))
                    {
                        cmd.Parameters.AddWithValue("@s", a[1]);
                        cmd.Parameters.AddWithValue("@d", a[2]);
                        cmd.ExecuteNonQuery();
                    }
            }
            var key = (k.Modifiers == 0 ? "" : k.Modifiers.ToString().Replace(", ", "+") + "+") + k.Key;
            File.AppendAllText(a[3], key + Environment.NewLine);
            Console.WriteLine(key);
        }
    }
}
