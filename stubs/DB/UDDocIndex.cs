// Replacement for the product's document index (Dralalio.DB.UDDocIndex, UDDocSplit): the index fields,
// folder and split rows of a document, loaded from and saved to the archive database.
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using Dralalio.Context;
using UAManagement;

namespace Dralalio.DB
{
    /// <summary>
    /// The split booking rows of a document.
    /// </summary>
    public class UDDocSplit
    {
        public UDDocSplit(dSBewegungsDaten.SYS_BU_SPLITDataTable eintraege)
        {
            Eintraege = eintraege;
        }

        public dSBewegungsDaten.SYS_BU_SPLITDataTable Eintraege { get; }
    }

    public class UDDocIndex
    {
        private readonly CSystemContext _sysContext;
        private readonly dSBewegungsDaten _dsBewegungsDaten = new dSBewegungsDaten();

        public UDDocIndex(CSystemContext sysContext)
        {
            _sysContext = sysContext;
            Split = new UDDocSplit(Sys_bu_SplitDataTable);
        }

        public string DocUID { get; set; }

        public string ParentDocUID { get; private set; }

        /// <summary>
        /// Internal id of the document's folder ("archive:shelf:folder").
        /// </summary>
        public string FolderNameIntern { get; set; }

        public Dictionary<string, string> IndexFields { get; set; } = new Dictionary<string, string>();

        public UDDocSplit Split { get; }

        public dSBewegungsDaten.SYS_BU_SPLITDataTable Sys_bu_SplitDataTable
        {
            get { return _dsBewegungsDaten.SYS_BU_SPLIT; }
        }

        public void SetIndexField(string fieldName, string fieldValue)
        {
            IndexFields[fieldName] = fieldValue;
        }

        /// <summary>
        /// Loads folder, index fields and split rows of the document. Returns 0 when its index
        /// exists, -1 when not (the object then holds an empty index for that document).
        /// </summary>
        public int LoadFromDB(string sDocUID)
        {
            DocUID = sDocUID;
            ParentDocUID = null;
            FolderNameIntern = null;
            IndexFields = new Dictionary<string, string>();
            Sys_bu_SplitDataTable.Clear();
            if (string.IsNullOrWhiteSpace(sDocUID))
                return -1;

            using (OdbcConnection con = Open(_sysContext))
            {
                OdbcCommand cmd = Sql.Command(con, "select PARENT_DOCUID, ARO from SYS_DOCINDEX where DOCUID=?", sDocUID);
                using (OdbcDataReader odr = cmd.ExecuteReader())
                {
                    if (!odr.Read())
                        return -1;
                    ParentDocUID = odr["PARENT_DOCUID"] as string;
                    FolderNameIntern = odr["ARO"] as string;
                }

                cmd = Sql.Command(con, "select NAME, WERT from SYS_DOCINDEX_FELDER where DOCUID=?", sDocUID);
                using (OdbcDataReader odr = cmd.ExecuteReader())
                {
                    while (odr.Read())
                        IndexFields[odr.GetString(0)] = odr["WERT"] as string;
                }

                cmd = Sql.Command(con, "select SPLITNR, GKONTO, KOST1, KOST2, SL_BU, NETTO, BRUTTO, MWST, BUTEXT from SYS_BU_SPLIT where HEFT_ID=? order by ID", sDocUID);
                using (OdbcDataReader odr = cmd.ExecuteReader())
                {
                    while (odr.Read())
                    {
                        dSBewegungsDaten.SYS_BU_SPLITRow row = Sys_bu_SplitDataTable.NewSYS_BU_SPLITRow();
                        row.HEFT_ID = sDocUID;
                        row.SPLITNR = Convert.ToInt32(odr["SPLITNR"]);
                        row.GKONTO = Convert.ToInt64(odr["GKONTO"]);
                        row.KOST1 = odr["KOST1"] as string ?? "";
                        row.KOST2 = odr["KOST2"] as string ?? "";
                        row.SL_BU = odr["SL_BU"] as string ?? "";
                        row.NETTO = Convert.ToDouble(odr["NETTO"]);
                        row.BRUTTO = Convert.ToDouble(odr["BRUTTO"]);
                        row.MWST = Convert.ToDouble(odr["MWST"]);
                        row.BUTEXT = odr["BUTEXT"] as string ?? "";
                        Sys_bu_SplitDataTable.AddSYS_BU_SPLITRow(row);
                    }
                }
            }
            return 0;
        }

        public bool SaveToDB(CSystemContext sysContext)
        {
            return SaveToDB(sysContext, DocUID);
        }

        /// <summary>
        /// Saves folder, index fields and split rows under the given document UID, replacing what
        /// was stored for it. False when the UID is blank.
        /// </summary>
        public bool SaveToDB(CSystemContext sysContext, string docUID)
        {
            if (string.IsNullOrWhiteSpace(docUID))
                return false;

            DocUID = docUID;
            using (OdbcConnection con = Open(sysContext))
            using (OdbcTransaction tx = con.BeginTransaction())
            {
                Sql.Command(con, tx, "delete from SYS_BU_SPLIT where HEFT_ID=?", docUID).ExecuteNonQuery();
                Sql.Command(con, tx, "delete from SYS_DOCINDEX where DOCUID=?", docUID).ExecuteNonQuery();
                Sql.Command(con, tx, "insert into SYS_DOCINDEX(DOCUID, PARENT_DOCUID, ARO) values (?,?,?)",
                            docUID, ParentDocUID, FolderNameIntern).ExecuteNonQuery();
                foreach (KeyValuePair<string, string> field in IndexFields)
                {
                    Sql.Command(con, tx, "insert into SYS_DOCINDEX_FELDER(DOCUID, NAME, WERT) values (?,?,?)",
                                docUID, field.Key, field.Value).ExecuteNonQuery();
                }
                foreach (dSBewegungsDaten.SYS_BU_SPLITRow row in Sys_bu_SplitDataTable)
                {
                    Sql.Command(con, tx, "insert into SYS_BU_SPLIT(HEFT_ID, SPLITNR, GKONTO, KOST1, KOST2, SL_BU, NETTO, BRUTTO, MWST, BUTEXT) values (?,?,?,?,?,?,?,?,?,?)",
                                docUID, row.SPLITNR, row.GKONTO, row.KOST1, row.KOST2, row.SL_BU, row.NETTO, row.BRUTTO, row.MWST, row.BUTEXT).ExecuteNonQuery();
                }
                tx.Commit();
            }
            return true;
        }

        /// <summary>
        /// Deletes the index and the split rows of the document; false when it had no index.
        /// </summary>
        public bool Delete(string docUID)
        {
            using (OdbcConnection con = Open(_sysContext))
            using (OdbcTransaction tx = con.BeginTransaction())
            {
                Sql.Command(con, tx, "delete from SYS_BU_SPLIT where HEFT_ID=?", docUID).ExecuteNonQuery();
                int deleted = Sql.Command(con, tx, "delete from SYS_DOCINDEX where DOCUID=?", docUID).ExecuteNonQuery();
                tx.Commit();
                return deleted > 0;
            }
        }

        private static OdbcConnection Open(CSystemContext sysContext)
        {
            return Sql.Open(sysContext.Data.DBContext.ConnStrUD);
        }
    }
}
