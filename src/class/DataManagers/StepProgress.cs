/*
 * Holds one step's style, type, id, parameters, running and status values, and a progress map
 * keyed by int. CopyFrom overwrites all of them from another StepProgress.
 */
using System.Collections.Generic;

/// <summary>
/// 云玩家回合进度表
/// </summary>
public class StepProgress : IDataObject
{
    public GameStepStyle stepstyle;
    public GameStepType steptype;
    public int Stepid;
    public Dictionary<int, int> dicProgress;
    public string Parameters;
    public int Running;
    public int Status;

    public StepProgress()
    {
        dicProgress = new Dictionary<int, int>();
        Parameters = string.Empty;
        Running = 0;
        Status = 0;
    }

    public void CopyFrom(object obj)
    {
        if (obj.GetType() != typeof(StepProgress))
        {
            return;
        }
        StepProgress src = (StepProgress)obj;
        this.Stepid = src.Stepid;
        this.stepstyle = src.stepstyle;
        this.steptype = src.steptype;
        this.Parameters = src.Parameters;
        this.Running = src.Running;
        this.Status = src.Status;
        // Entries are copied rather than the dictionary itself, so the two objects stay
        // independent.
        this.dicProgress.Clear();
        foreach (KeyValuePair<int, int> kv in src.dicProgress)
        {
            this.dicProgress.Add(kv.Key, kv.Value);
        }
    }
}
