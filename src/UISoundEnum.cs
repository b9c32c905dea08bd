/// <summary>UI sound ids.</summary>
public enum UISoundEnum
{
    MAIL_RECEIVED_TIP = 1,
}
