using System.Collections.Generic;

/// <summary>
/// A list of callbacks run in the order they were appended. A callback is kept once. While the
/// list runs, a callback removed by an earlier one is skipped and one appended waits for the next run.
/// </summary>
public class UserDelegate
{
    public delegate void OnCallBack(params object[] args);

    private readonly List<OnCallBack> m_Calls = new List<OnCallBack>();

    public void AppendCalls(OnCallBack call)
    {
        if (call != null && !m_Calls.Contains(call))
            m_Calls.Add(call);
    }

    public void RemoveCalls(OnCallBack call)
    {
        if (call != null)
            m_Calls.Remove(call);
    }

    public void ClearCalls()
    {
        m_Calls.Clear();
    }

    public void ExecuteCalls(params object[] args)
    {
        if (m_Calls.Count == 0)
            return;
        OnCallBack[] calls = m_Calls.ToArray();
        for (int i = 0; i < calls.Length; i++)
        {
            if (m_Calls.Contains(calls[i]))
                calls[i](args);
        }
    }
}
