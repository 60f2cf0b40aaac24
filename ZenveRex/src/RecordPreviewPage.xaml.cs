using System.Windows.Controls;

using System.Data;
using TELTAVIO.Data.V3;

namespace ZenveRex
{
    /// <summary>
    /// Interaction logic for RecordPreviewPage.xaml
    /// </summary>
    public partial class RecordPreviewPage : UserControl
    {
        /// <summary>
        /// Erstellt eine neue Instanz von RecordPreviewPage.
        /// </summary>
        public RecordPreviewPage()
        {
            InitializeComponent();

            this.Initialize();
        }

        #region Properties

        /// <summary>
        /// Ruft die Datentabelle ab bzw. legt diese fest.
        /// </summary>
        /// <value></value>
        public DataTable DataSource
        {
            get
            {
                // Returns null when the grid's data context is anything other than a DataTable,
                // including null.
                if (this.DataGrid_Records.DataContext is DataTable)
                {
                    return (DataTable)this.DataGrid_Records.DataContext;
                }

                return null;
            }

            set
            {
                this.DataGrid_Records.DataContext = value;
            }
        }

        /// <summary>
        /// Ruft die aktuell ausgewählten Zeilen ab.
        /// </summary>
        public DataRow[] SelectedRows
        {
            get
            {
                DataRow[] rows = new DataRow[this.DataGrid_Records.SelectedItems.Count];

                for (int i = 0; i < this.DataGrid_Records.SelectedItems.Count; i++)
	            {
                    // Each selected item is the DataRowView the grid builds for a row of the bound
                    // table; the rows keep the grid's selection order.
                    rows[i] = ((DataRowView)this.DataGrid_Records.SelectedItems[i]).Row;
	            }

                return rows;
            }
        }

        #endregion // Enf Properties

        #region Methoden

        /// <summary>
        /// Initialisiert dieses UserControl.
        /// </summary>
        private void Initialize()
        {
            DataTable dtRecordPreview = new DataTable("Record Preview");

            // The preview starts with the same record columns that DownloadRecordInfo fills, so a
            // downloaded table can replace it with a matching column layout.
            TELTAVIODataAdapter.InitRecordColums(dtRecordPreview);

            this.DataSource = dtRecordPreview;
        }

        #endregion // Enf Methoden
    }
}
