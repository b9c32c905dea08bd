namespace Galletro.Client.Core.Csv
{
    /// <summary>A ranking entry of the CSV tables; named by an alias in CRoleObject.19, no member is used.</summary>
    public class RankMember
    {
    }
}
