/// <summary>
/// Sub-ids of the answer activity server message.
/// </summary>
public enum AnswerMsg
{
    ANSWER_MSG_COUNTDOWN = 1,
}
