using System;
using System.Data;
using System.IO;

namespace BelviLix.Plugins.QPD
{
    /// <summary>
    /// The temp product database through which a shunt product is registered in the BelviLix
    /// project: a DataSet with one Product table, written to a temp file as XML.
    /// </summary>
    public class QPDManager
    {
        private DataSet database;
        private string fileName;

        /// <summary>
        /// Opens a new, empty database. Its file name goes into the shunt.
        /// </summary>
        public void OpenTempDb(ref Models.Shunt.Shunt shunt)
        {
            this.fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".qpd");
            shunt.QpdTempFileName = this.fileName;
            this.database = new DataSet("QPD");
            DataTable products = this.database.Tables.Add("Product");
            foreach (string column in new[] { "ProductID", "UserCode", "PrimTempSupply", "PrimTempReturn", "SecTempSupply", "SecTempReturn" })
            {
                products.Columns.Add(column, typeof(string));
            }
            foreach (string column in new[] { "ValveType", "DpMin_Pa", "DpMax_Pa" })
            {
                products.Columns.Add(column, typeof(int));
            }
            foreach (string column in new[] { "Kv", "KvsMin", "KvsMax", "BalancingKvMinDp", "BalancingKvMaxDp", "PrimFlow_ls", "DrivingPressure_Pa", "SecFlow_ls", "SecPressureDrop_Pa" })
            {
                products.Columns.Add(column, typeof(double));
            }
        }

        /// <summary>
        /// Adds the shunt's product record. The product ID is cut to 30 characters, as BelviLix
        /// registers it.
        /// </summary>
        public void CreateShuntRecords(Models.Shunt.Shunt shunt)
        {
            this.database.Tables["Product"].Rows.Add(
                shunt.LengthLimitedProductID(30), shunt.UserCode,
                shunt.PrimCircuit.TempSupply, shunt.PrimCircuit.TempReturn, shunt.SecCircuit.TempSupply, shunt.SecCircuit.TempReturn,
                shunt.CValve.Type, shunt.CValve.DPMin_Pa, shunt.CValve.DPMax_Pa,
                shunt.CValve.KV, shunt.CValve.KVSMin, shunt.CValve.KVSMax, shunt.BValve.KvForMinDp, shunt.BValve.KvForMaxDp,
                shunt.PrimCircuit.Flow_ls, shunt.PrimCircuit.DrivingPressure_Pa, shunt.SecCircuit.Flow_ls, shunt.SecCircuit.PressureDrop_pa);
        }

        /// <summary>
        /// Writes the database to its file and closes it.
        /// </summary>
        public void CloseDB()
        {
            this.database.WriteXml(this.fileName, XmlWriteMode.WriteSchema);
            this.database.Dispose();
            this.database = null;
        }

        public void DeleteDB(string qpdFileName)
        {
            File.Delete(qpdFileName);
        }
    }
}
