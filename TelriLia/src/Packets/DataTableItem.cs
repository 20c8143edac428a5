using System;
using System.Data;
using System.IO;
using System.Xml;

namespace TelriLia.Packets
{
    /// <summary>
    ///     A simple data class for sending a data table
    /// </summary>
    [Serializable]
    public class DataTableItem : IDataType,IDataKey
    {
        /// <summary>
        /// A parameterless constructor is needed by serializers that create the object before
        /// setting its properties.
        /// </summary>
        public DataTableItem()
        {
            // Serializer Empty Creator
        }

        public DataTableItem(string key)
        {
            Key = key;
        }

        /// <summary>
        ///     The type of the data class
        /// </summary>
        public Type MessageType => typeof(DataTableItem);

        /// <summary>
        ///     The Key for the Datatables
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        ///     Holds the serialized data
        /// </summary>
        public byte[] Data { get; set; }

        /// <summary>
        ///     Set the serialized table
        /// </summary>
        /// <param name="dt">DataTable to serialize</param>
        public void SetTable(DataTable dt)
        {
            using (var msDB = new MemoryStream())
            {
                // Serialize the table with its schema
                var table = dt;
                // WriteXml refuses a table with no name. A named copy is used instead, so the
                // caller's table keeps its empty name.
                if (string.IsNullOrEmpty(table.TableName))
                {
                    table = dt.Copy();
                    table.TableName = "Table";
                }
                // The schema is written with the data so GetTable can rebuild the columns and
                // their types.
                table.WriteXml(msDB, XmlWriteMode.WriteSchema);
                Data = msDB.ToArray();
                msDB.Close();
            }
        }

        public void SetTable(DataTable[] table)
        {
       }

        /// <summary>
        ///     Get the deserialized table
        /// </summary>
        public DataTable GetTable()
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            // Data must already be set. A null array makes the MemoryStream constructor throw.
            using (var databaseStream = new MemoryStream(Data))
            using (var reader = XmlReader.Create(databaseStream, settings))
            {
                var data = new DataTable();
                // The empty table takes its structure from the embedded schema.
                data.ReadXml(reader);
                return data;
            }
        }
        public override string ToString()
        {
            return DatabaseSerializer.ConvertToJson(this);
        }
    }
}
