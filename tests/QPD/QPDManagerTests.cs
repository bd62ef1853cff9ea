/*
 * Tests the QPD file of one shunt in the order its steps must run: OpenTempDb, CreateShuntRecords
 * and CloseDB, then reading the file back as DataSet XML, then DeleteDB.
 */
using System.Data;
using System.IO;
using Xunit;

namespace BelviLix.Plugins.QPD
{
    public class QPDManagerTests
    {
        [Fact]
        public void CloseDB_WritesTheShuntRecord_DeleteDB_RemovesTheFile()
        {
            var shunt = new Models.Shunt.Shunt { ProductID = new string('P', 35), UserCode = "SH-DN20" };
            shunt.CValve.KV = 4.0;
            shunt.SecCircuit.Flow_ls = 0.5;
            var qpdManager = new QPDManager();

            // The shunt goes in by ref; the file read below is named by shunt.QpdTempFileName,
            // which nothing else in this test sets.
            qpdManager.OpenTempDb(ref shunt);
            qpdManager.CreateShuntRecords(shunt);
            qpdManager.CloseDB();

            var database = new DataSet();
            database.ReadXml(shunt.QpdTempFileName);
            DataRow product = database.Tables["Product"].Rows[0];
            // The 35-character product ID is stored cut to 30 characters.
            Assert.Equal(new string('P', 30), product["ProductID"]);
            Assert.Equal("SH-DN20", product["UserCode"]);
            Assert.Equal(4.0, product["Kv"]);
            Assert.Equal(0.5, product["SecFlow_ls"]);

            qpdManager.DeleteDB(shunt.QpdTempFileName);
            Assert.False(File.Exists(shunt.QpdTempFileName));
        }
    }
}
