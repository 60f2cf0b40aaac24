/*
 * Contract for a versioned table bound to a Source, with initialize and deinitialize calls and raw
 * row reads starting at a RowPosition.
 */
using System;
using System.Collections.Generic;

namespace TELTAVIO.Data.V3.Core
{
    public interface IDataTable
    {
        String Source { get; set; }

        TableVersion Version { get; }
        
        int RowLength { get; }

        Boolean Initialize();

        void Deinitialize();

        IList<IDataRow> SelectRaw(int maximumCount, RowPosition currentPosition);
    }
}
