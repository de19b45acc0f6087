/*
 * Reads Excel and CSV files through OLE DB and returns their contents as sheet names, a first row
 * or a DataTable. The file extension picks a FileType, and the type picks the connection string.
 * Open first checks the requested sheet against GetSheets, then queries a fixed cell range into a
 * DataTable. A missing file, an unsupported extension or an unknown sheet throws, but most
 * failures during a query return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.OleDb;

namespace DataBaseInterface
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Excel97-2003文件
        /// </summary>
        xls,
        /// <summary>
        /// Excel2007及以上版本文件
        /// </summary>
        xlsx,
        /// <summary>
        /// Csv文件
        /// </summary>
        csv 
    }

    public class Document
    {
        /// <summary>
        /// 获取对应文件类型的数据库连接字符串
        /// </summary>
        /// <param name="filepath">文件路径</param>
        /// <param name="hdr">有无表头</param>
        /// <returns></returns>
        private static string GetConnectString(string filepath, bool hdr)
        {
            var type = GetFileType(filepath);
            // With HDR=Yes the first row supplies the column names; with No the driver makes up
            // generic names and the first row is read as data.
            var hdrSign = hdr ? "Yes" : "No";
            if (type == FileType.xls)
            {
                // IMEX=1 makes the driver read columns that mix types as text.
                return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + filepath
                    + ";Extended Properties='Excel 8.0;HDR=" + hdrSign + ";IMEX=1';";
            }
            else if (type == FileType.xlsx)
            {
                return "Provider=Microsoft.Ace.OLEDB.12.0;Data Source=" + filepath
                    + ";Extended Properties='Excel 12.0 Xml;HDR=" + hdrSign + ";IMEX=1';";
            }
            else if (type == FileType.csv)
            {
                // For text files the data source is the folder that holds the file, and the file
                // name acts as the table name in the query. GetFullPath resolves a relative path
                // before the folder is taken.
                return "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Path.GetDirectoryName(Path.GetFullPath(filepath))
                    + ";Extended Properties='text;HDR=" + hdrSign + ";FMT=Delimited';";
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取文件路径对应的文件的类型
        /// </summary>
        /// <param name="filepath">文件路径</param>
        /// <returns></returns>
        public static FileType GetFileType(string filepath)
        {
            FileType type;

            // Lower-casing makes the match ignore case, so "Book.XLSX" becomes xlsx. A name with
            // no extension falls to the default case and throws.
            switch (Path.GetExtension(filepath).ToLower())
            {
                case ".xls" :
                    type = FileType.xls;
                    break;
                case ".xlsx":
                    type = FileType.xlsx;
                    break;
                case ".csv":
                    type = FileType.csv;
                    break;
                default:
                    throw new FormatException(string.Format("{0}: file name extension invalid", filepath));
            }
            return type;
        }

        /// <summary>
        /// 获取指定数据文件中存在的sheet
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>>Sheet状态列表</returns>
        public static List<string> GetSheets(string filePath)
        {
            List<string> sheets = new List<string>();

            //1.文件是否存在
            if (!File.Exists(filePath)){
                throw new FileNotFoundException(string.Format("{0}: file is not exists", filePath));
            }

            //2.获取文件类型
            FileType type = GetFileType(filePath);

            //3.获取数据链接连接字符串
            string connectString = GetConnectString(filePath, false);

            using (OleDbConnection conn = new OleDbConnection(connectString))
            {
                conn.Open();

                if (type == FileType.xls || type == FileType.xlsx)
                {
                    // The restriction array filters on TABLE_TYPE, so only entries of type "Table"
                    // are returned.
                    using (var dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "Table" }))
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            var sheet = row["table_name"].ToString();
                            // Sheet names end in "$". Names that need quoting, such as 'My
                            // Sheet$', end in "$'". Other entries, such as named ranges, are
                            // skipped.
                            if (sheet.EndsWith("$") || sheet.EndsWith("$'"))
                            {
                                sheets.Add(sheet);
                            }
                        }
                    }
                }
                else
                {
                    if (type == FileType.csv)
                    {
                        // The only entry for a CSV is its file name, for example "orders.csv",
                        // which the text driver uses as the table name.
                        sheets.Add(Path.GetFileName(filePath)); //若为Csv文件，直接读取文件名作为Sheet名称
                    }
                }
            }
            return sheets;
        }

        /// <summary>
        /// 获取指定Sheet文档的列标题
        /// </summary>
        /// <param name="filePath">文件名</param>
        /// <param name="sheet">工作簿名称</param>
        /// <param name="count">列的数量</param>
        /// <returns>列标题</returns>
        public static object[] GetColumnNames(string filePath, string sheet, int count)
        {  
            //1. 获取链接字符串
            string connectString = GetConnectString(filePath, false);

            // A "]" would end the bracketed name in the query, so such names return null before
            // any connection is opened.
            if (sheet != null && sheet.Contains("]"))
            {
                return null;
            }

            try
            {
                using (var conn = new OleDbConnection(connectString))
                {
                    conn.Open();

                    //2.创建查询语句 
                    using (var cmd = new OleDbCommand("select * from [" + sheet + "]", conn))
                    using (var reader = cmd.ExecuteReader())
                    {
                        // The connection uses HDR=No, so the first row read here is the header row
                        // itself, read as data.
                        if (!reader.Read())
                        {
                            //未读取到任何数据，返回为null
                            return null;
                        }

                        //3.读取到数据, 创建列标题数组
                        object[] header = new object[count];

                        //4.读取所指定的columnCount数量的列
                        reader.GetValues(header);
                        // GetValues fills at most header.Length slots. If count is larger than the
                        // number of fields, the extra slots stay null.
                        return header;

                    }
                }
             
            }
            catch (System.Exception)
            {
                // Any failure, such as a missing provider or an unknown sheet, also returns null,
                // so it looks the same as an empty sheet.
                return null; 
            }           
        }

        /// <summary>
        /// 打开指定文档内订单数据
        /// </summary>
        /// <param name="filePath">文件名</param>
        /// <param name="sheet">Sheet名称</param>
        /// <param name="hdr">是否独立标题</param>
        /// <param name="retry">是否允许重复一次</param>
        /// <returns>DataTable</returns>
        public static DataTable Open(string filePath, string sheet, bool hdr, bool retry = false)
        {
            //1.文件工作簿状态
            var sheets = GetSheets(filePath);
            // The name must match GetSheets exactly, including the "$" and any quotes.
            if (!sheets.Contains(sheet))
            {
                throw new System.Exception(string.Format("{0}: sheet is invalid", sheet));
            }

            //2.获取数据库链接字符串
            string connectString = GetConnectString(filePath, hdr);
            // The range covers columns A to IU. With a header, rows 1 to 2001 give one header row
            // plus 2000 data rows, so at most 2000 data rows are read either way.
            string range = hdr ? "A1:IU2001" : "A1:IU2000";
            //3.新建链接 
            try
            {
                using (OleDbConnection conn = new OleDbConnection(connectString))
                {
                    conn.Open();

                    //4.规定查询指令
                    if (!retry)
                    {
                        // For 'My Sheet$' the outer quotes are removed, giving My Sheet$A1:IU2000,
                        // because the square brackets already delimit the name. CSV names end in
                        // neither form and get no range, and retry=true queries the whole sheet.
                        if (sheet.EndsWith("$'"))
                        {
                            sheet = sheet.Substring(1, sheet.Length - 2) + range;
                        }
                        else if (sheet.EndsWith("$"))
                        {
                            sheet = sheet + range;
                        }
                    }

                    using (OleDbDataAdapter adapter = new OleDbDataAdapter("select * from [" + sheet + "]", conn))
                    {
                        DataTable dt = null;

                        try
                        {
                            dt = new DataTable();
                            // Fill builds the table's columns from the query result.
                            adapter.Fill(dt);

                            return dt;

                        }
                        catch (OutOfMemoryException) //内存溢出
                        {
                            // dt is assigned before Fill, so rows loaded before the error can be
                            // released here.
                            if (dt != null)
                            {
                                dt.Dispose();
                            }

                            return null;
                        }
                    }
                }
            }
            catch (System.Exception) 
            {
                // Errors while connecting or querying are turned into null, the same result as
                // running out of memory.
                return null; 
            }
        }
    }
}
