/*
 * Parses TSV text and adds each row with more than one cell to the table, keyed by its first cell.
 * Rows holding only an id, or nothing, are skipped because they have no translation column to
 * read.
 */
using SelviVio.Runtime.Core.Modules.Localization.Model.Data;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;

namespace SelviVio.Runtime.Core.Modules.Localization.Model.Utils
{
    public static class LocalizationUtil
    {
        public static void LoadLocalizationTo(LocalizationTable localizationTable, string text)
        {
            var rows = ParsingUtil.ParseTsv(text);

            foreach (string[] row in rows)
            {
                if (row.Length <= 1)
                {
                    continue;
                }

                string id = row[0];
                localizationTable.AddLocalizationRow(id, row);
            }
        }
    }
}
