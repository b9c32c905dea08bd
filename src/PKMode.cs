/// <summary>PK switch of an object (property 'PK').</summary>
public enum PKMode
{
    Peace = 0,
    PK = 1,
}
