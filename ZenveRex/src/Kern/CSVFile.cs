/*
 * Splits text into rows and cells at configurable separator strings, and turns the rows into a
 * typed DataTable. Load, or LoadFromFile, which reads a file and calls Load, replaces the stored
 * rows. GetRow, GetCell and ToDataTable then read those rows. Splitting ignores quotes; a pair of
 * quotes around a cell is removed only during ToDataTable.
 */
namespace ZenveRex.Kern
{
    public class CSVFile
    {
        /// <summary>
        /// Holds one string array per line, in file order; each Load replaces the whole list.
        /// </summary>
        private System.Collections.Generic.LinkedList<string[]> p_CSVLines = new System.Collections.Generic.LinkedList<string[]>();
        private string[] columnSeperators;
        private string[] rowSeperators;

        /// <summary>
        /// By default a semicolon separates cells and CRLF separates rows.
        /// </summary>
        public CSVFile ()
        {
            string[] separators = new string[1];
            separators [0] = ";";
            this.ColumnSeperators = separators;
            separators = new string[1];
            separators [0] = "\r\n";
            this.RowSeperators = separators;
        }

        /// <summary>
        /// Removes one enclosing pair of double quotes, so "abc" becomes abc. A lone quote
        /// character, or a value quoted at one end only, is returned unchanged; null or empty gives
        /// an empty string.
        /// </summary>
        private static string UnQuoted (string value)
        {
            if (string.IsNullOrEmpty (value)) {
                return string.Empty;
            }
            if (value.Length >= 2) {
                if (value [0] == '"' && value [value.Length - 1] == '"') {
                    return value.Substring (1, value.Length - 2);
                }
            }
            return value;
        }

        public string[] ColumnSeperators
        {
            get { return this.columnSeperators; }
            set { this.columnSeperators = value; }
        }

        /// <summary>
        /// Retrieve or set a list of possible row separate characters.
        /// </summary>
        /// <returns>A array of characters used to seperate rows.</returns>
        public string[] RowSeperators
        {
            get { return this.rowSeperators; }
            set { this.rowSeperators = value; }
        }

        /// <summary>
        /// Walks the list from the start, so each call costs one step per preceding row. A negative
        /// row returns the first row, and a row past the end throws InvalidOperationException.
        /// </summary>
        public string[] GetRow (int row)
        {
            System.Collections.Generic.LinkedListNode<string[]> node = this.p_CSVLines.First;
            for (int index = 0; (index < row) && (node != null); index++) {
                node = node.Next;
            }
            if (node == null) {
                throw new System.InvalidOperationException (string.Format ("Die übergebene Zeilennummer {0} besteht nicht.", row));
            }
            return node.Value;
        }

        /// <summary>
        /// Gets a cell.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="row">The row.</param>
        public string GetCell (int column, int row)
        {
            // A column past the row's cell count throws IndexOutOfRangeException.
            string[] cells = this.GetRow (row);
            return cells [column];
        }

        /// <summary>
        /// Both arrays must be non-null, and columnTypes needs at least as many entries as
        /// columnNames. maximumRowCount counts every line visited after the header, including lines
        /// skipped for a wrong cell count.
        /// </summary>
        public System.Data.DataTable ToDataTable (int headLineCount, int maximumRowCount, string[] columnNames, System.Type[] columnTypes)
        {
            System.Data.DataTable table = new System.Data.DataTable ();
            if ((columnNames == null) || (columnTypes == null)) {
                throw new System.ArgumentNullException ();
            }
            System.Collections.Generic.LinkedListNode<string[]> node;
            int i = 0;
            while (i < columnNames.Length) {
                // A double? type becomes a double column that allows DBNull, because DataColumn
                // doesn't accept nullable types.
                if (columnTypes [i] == typeof(double?)) {
                    System.Data.DataColumn dataColumn = new System.Data.DataColumn (columnNames [i], typeof(double));
                    dataColumn.AllowDBNull = true;
                    table.Columns.Add (dataColumn);
                }
                else {
                    table.Columns.Add (new System.Data.DataColumn (columnNames [i], columnTypes [i]));
                }
                i++;
            }
            node = this.p_CSVLines.First;
            i = 0;
            // Skips headLineCount leading lines; with more header lines than stored lines, nothing
            // is left to convert.
            while ((i < headLineCount) && (node != null)) {
                node = node.Next;
                i++;
            }
            for (int rowIndex = 0; (rowIndex < maximumRowCount) && (node != null); rowIndex++) {
                string[] values = node.Value;
                System.Data.DataRow dataRow = table.NewRow ();
                i = 0;
                while (i < columnNames.Length) {
                    // Unquoting writes back into the stored array, so the loaded data changes and
                    // a later call unquotes the result again.
                    values [i] = CSVFile.UnQuoted (values [i]);
                    // A row with the wrong number of cells stops conversion partway through, and
                    // the row is not added. The trailing empty line left by a closing CRLF ends
                    // up here.
                    if (values.Length != columnNames.Length) {
                        break;
                    }
                    if (columnTypes [i] == typeof(string)) {
                        dataRow [i] = values [i];
                    }
                    else if (columnTypes [i] == typeof(long)) {
                        // Numeric and date conversions use the current culture and throw on bad
                        // text, which ends the whole conversion.
                        dataRow [i] = System.Convert.ToInt64 (values [i]);
                    }
                    else if (columnTypes [i] == typeof(ulong)) {
                        dataRow [i] = System.Convert.ToUInt64 (values [i]);
                    }
                    else if (columnTypes [i] == typeof(int)) {
                        dataRow [i] = System.Convert.ToInt32 (values [i]);
                    }
                    else if (columnTypes [i] == typeof(uint)) {
                        dataRow [i] = System.Convert.ToUInt32 (values [i]);
                    }
                    else if (columnTypes [i] == typeof(short)) {
                        dataRow [i] = System.Convert.ToInt16 (values [i]);
                    }
                    else if (columnTypes [i] == typeof(ushort)) {
                        dataRow [i] = System.Convert.ToUInt16 (values [i]);
                    }
                    else if (columnTypes [i] == typeof(byte)) {
                        dataRow [i] = System.Convert.ToByte (values [i]);
                    }
                    else if (columnTypes [i] == typeof(sbyte)) {
                        dataRow [i] = System.Convert.ToSByte (values [i]);
                    }
                    else if (columnTypes [i] == typeof(double)) {
                        System.Diagnostics.Debug.WriteLine(string.Format("Convert.ToDouble {0} ;  i={1}", values [i], i));
                        // Only double cells swallow conversion errors. The cell then keeps the new
                        // row's default, DBNull unless the column defines another default.
                        try {
                            dataRow[i] = System.Convert.ToDouble(values[i]);
                        } catch (System.Exception exception) {
                            System.Diagnostics.Debug.WriteLine(string.Format("{0}", exception.ToString()));
                        }
                    } else if (columnTypes[i] == typeof(float)) {
                        dataRow[i] = System.Convert.ToSingle(values[i]);
                    } else if (columnTypes[i] == typeof(decimal)) {
                        dataRow[i] = System.Convert.ToDecimal(values[i]);
                    } else if (columnTypes[i] == typeof(System.DateTime)) {
                        dataRow[i] = System.Convert.ToDateTime(values[i]);
                    } else if (columnTypes[i] == typeof(double?)) { // nullable
                        // Empty or whitespace-only text becomes DBNull, so " " gives DBNull while
                        // "12" gives 12.0.
                        if (string.IsNullOrEmpty(values[i].Trim())) {
                            dataRow [i] = System.DBNull.Value;
                        }else{
                        dataRow[i] = System.Convert.ToDouble(values[i]);
                        }
                    }
                   
                    i++;
                }
                if (values.Length == columnNames.Length) {
                    table.Rows.Add(dataRow);
                }
                node = node.Next;
            }
            return table;
        }

        /// <summary>
        /// Splits a line into an array of strings.
        /// </summary>
        /// <param name="line">The line.</param>
        private string[] ConvertLine(string line)
        {
            // Quotes are not respected: "a;b";c splits into three cells.
            return line.Split(this.ColumnSeperators, System.StringSplitOptions.None);
        }

        /// <summary>
        /// Load CSVFile contents from a given content.
        /// </summary>
        /// <param name="content">The content.</param>
        public void Load(string content)
        {
            // StringSplitOptions.None keeps empty pieces, so a;b CRLF c;d CRLF gives three lines,
            // the last holding one empty cell. content must not be null.
            string[] lines = content.Split(this.RowSeperators, System.StringSplitOptions.None);
            this.p_CSVLines.Clear();
            string line;
            string[] allLines = lines;
            int index = 0;
            while (index < allLines.Length)
            {
                line = allLines[index];
                this.p_CSVLines.AddLast(this.ConvertLine(line));
                index++;
            }
        }

        /// <summary>
        /// Load CSVData from File.
        /// </summary>
        /// <param name="fileName">Filename to load.</param>
        /// <param name="encoding">File encoding to read.</param>
        public void LoadFromFile(string fileName, System.Text.Encoding encoding)
        {
            // The given encoding is used unless the file starts with a byte order mark, which this
            // reader detects by default.
            using (System.IO.StreamReader reader = new System.IO.StreamReader(fileName, encoding))
            {
                this.Load(reader.ReadToEnd());
                reader.Close();
            }
        }
    }
}
