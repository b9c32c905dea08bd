/*
 * Declares table change callbacks for new rows, removed rows, single cell changes and clearing.
 */
namespace Galletro.Client.Core
{
    public interface ITableDataListener
    {
        void OnTableNewRow(GameTable table, int nRow);
        void OnTableRemovRow(GameTable table, int nRow);
        void OnTableValueChanged(GameTable table, int nRow, int nCol);
        void OnTableClear(GameTable table);
    }
}
