/// <summary>Team type template kinds.</summary>
public enum TeamZoneZoneType
{
    Normal = 0,
    MentorTo = 1,
}
