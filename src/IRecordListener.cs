using Galletro.Client.Core;

/// <summary>Listens to the changes of one record table of a game object (CGameObject forwards them).</summary>
public interface IRecordListener
{
    void OnRecordAdd(CGameObject obj, GameTable table);
    void OnRecordNewRow(CGameObject obj, GameTable table, int nRow);
    void OnRecordRemovRow(CGameObject obj, GameTable table, int nRow);
    void OnRecordValueChanged(CGameObject obj, GameTable table, int nRow, int nCol);
    void OnRecordClear(CGameObject obj, GameTable table);
    void OnRecordRemoved(CGameObject obj, string strName);
    void OnUnRegist(CGameObject obj, string strName);
}
