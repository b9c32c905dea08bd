/// <summary>
/// Plain data for one quiz question with four options.
/// </summary>
public class AnswerVo
{
    // Id
    public int answerId;
    // 问题
    public string question;
    // 答案a
    public string answer_a;
    // 答案b
    public string answer_b;
    // 答案c
    public string answer_c;
    // 答案d
    public string answer_d;


}
