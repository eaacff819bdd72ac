/*
 * Stores each parsed TSV row under its id and returns the cell for a given localization index.
 */
using System.Collections.Generic;
using SelviVio.Runtime.Core.Constants;

namespace SelviVio.Runtime.Core.Modules.Localization.Model.Data
{
    public class LocalizationTable
    {
        private readonly Dictionary<string, string[]> _localizationRowById = new Dictionary<string, string[]>();
        
        public void AddLocalizationRow(string id, string[] row)
        {
            // A later row with the same id replaces the earlier one.
            _localizationRowById[id] = row;
        }

        public string GetLocalization(string id, int localization)
        {
            if (_localizationRowById.TryGetValue(id, out string[] row))
            {
                // Column 0 holds the id, so index i reads column i+1. Index 2 on a row of 3 cells
                // falls back to column 1. An unknown id is returned as is.
                int offset = localization + 1;
                return row[offset < row.Length ? offset : 1];
            }
            
            return id;
        }
    }
}
