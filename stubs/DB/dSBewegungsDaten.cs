// Replacement for the product's typed DataSet of booking data (Dralalio.DB.dSBewegungsDaten): only the
// split rows (SYS_BU_SPLIT) and the columns the SDK uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dralalio.DB
{
    public class dSBewegungsDaten : DataSet
    {
        public dSBewegungsDaten()
        {
            DataSetName = "dSBewegungsDaten";
            SYS_BU_SPLIT = new SYS_BU_SPLITDataTable();
            Tables.Add(SYS_BU_SPLIT);
        }

        public SYS_BU_SPLITDataTable SYS_BU_SPLIT { get; }

        /// <summary>
        /// Enumerable over its typed rows, as TypedTableBase would be (that type lives in
        /// System.Data.DataSetExtensions, which the projects do not reference).
        /// </summary>
        public class SYS_BU_SPLITDataTable : DataTable, IEnumerable<SYS_BU_SPLITRow>
        {
            public SYS_BU_SPLITDataTable()
            {
                TableName = "SYS_BU_SPLIT";
                AddColumn("HEFT_ID", typeof(string), "");
                AddColumn("SPLITNR", typeof(int), 0);
                AddColumn("GKONTO", typeof(long), 0L);
                AddColumn("KOST1", typeof(string), "");
                AddColumn("KOST2", typeof(string), "");
                AddColumn("SL_BU", typeof(string), "");
                AddColumn("NETTO", typeof(double), 0d);
                AddColumn("BRUTTO", typeof(double), 0d);
                AddColumn("MWST", typeof(double), 0d);
                AddColumn("BUTEXT", typeof(string), "");
            }

            public SYS_BU_SPLITRow this[int index]
            {
                get { return (SYS_BU_SPLITRow)Rows[index]; }
            }

            public SYS_BU_SPLITRow NewSYS_BU_SPLITRow()
            {
                return (SYS_BU_SPLITRow)NewRow();
            }

            public void AddSYS_BU_SPLITRow(SYS_BU_SPLITRow row)
            {
                Rows.Add(row);
            }

            public IEnumerator<SYS_BU_SPLITRow> GetEnumerator()
            {
                return Rows.Cast<SYS_BU_SPLITRow>().GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            protected override DataTable CreateInstance()
            {
                return new SYS_BU_SPLITDataTable();
            }

            protected override Type GetRowType()
            {
                return typeof(SYS_BU_SPLITRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new SYS_BU_SPLITRow(builder);
            }

            private void AddColumn(string sName, Type type, object defaultValue)
            {
                Columns.Add(sName, type).DefaultValue = defaultValue;
            }
        }

        /// <summary>
        /// A split row; every column has a default (empty text or 0), so no getter meets DBNull.
        /// </summary>
        public class SYS_BU_SPLITRow : DataRow
        {
            internal SYS_BU_SPLITRow(DataRowBuilder builder) : base(builder)
            {
            }

            public string HEFT_ID { get { return (string)this["HEFT_ID"]; } set { this["HEFT_ID"] = value; } }
            public int SPLITNR { get { return (int)this["SPLITNR"]; } set { this["SPLITNR"] = value; } }
            public long GKONTO { get { return (long)this["GKONTO"]; } set { this["GKONTO"] = value; } }
            public string KOST1 { get { return (string)this["KOST1"]; } set { this["KOST1"] = value; } }
            public string KOST2 { get { return (string)this["KOST2"]; } set { this["KOST2"] = value; } }
            public string SL_BU { get { return (string)this["SL_BU"]; } set { this["SL_BU"] = value; } }
            public double NETTO { get { return (double)this["NETTO"]; } set { this["NETTO"] = value; } }
            public double BRUTTO { get { return (double)this["BRUTTO"]; } set { this["BRUTTO"] = value; } }
            public double MWST { get { return (double)this["MWST"]; } set { this["MWST"] = value; } }
            public string BUTEXT { get { return (string)this["BUTEXT"]; } set { this["BUTEXT"] = value; } }
        }
    }
}
