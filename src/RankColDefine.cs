/// <summary>Columns of a rank list query.</summary>
public enum RankColDefine
{
    Col_Row_Value = 0,
    Col_Player_Value = 1,
}
