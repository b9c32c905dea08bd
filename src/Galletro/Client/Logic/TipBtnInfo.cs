namespace Galletro.Client.Logic
{
    /// <summary>One button of a message box: the id handed to the handler and its text.</summary>
    public class TipBtnInfo
    {
        public int ID;
        public string BtnText;
    }
}
