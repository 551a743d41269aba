/*
 * Queues the commands of the current round. Each Operate is a type code from OperateType plus
 * integer parameters, appended at the tail. GetFirstOperate and RemoveFirstOperate read and drop
 * the oldest command, and RemoveOperate drops the newest one. The single static Instance is shared
 * by all callers.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 描述本局待发送命令
/// </summary>
public class OperateType
{
    public const int DeployOrder = 1;
    public const int RemoveOrder = 2;
    public const int ModifyOrder = 3;
    public const int StrikeOrder = 4;
    public const int ExecuteMarch = 5;
    public const int ExecuteRecruit = 6;
    public const int ExecuteUpgrade = 7;
    public const int SettleOrder = 8;
}

/// <summary>
/// 存储一条本局命令
/// </summary>
public class Operate
{
    public int type;
    public int[] paras;
}
public class OperateManager
{
    public LinkedList<Operate> OperateLst = new LinkedList<Operate>();
    public static OperateManager Instance = new OperateManager();

    public OperateManager()
    {
    }
    public void AddOperate(int type, params int[] paras)
    {
        Operate operate = new Operate();
        operate.type = type;
        // The params array is stored as passed; a call with no parameters stores an empty array.
        operate.paras = paras;
        AddOperate(operate);
    }

    public void AddOperate(Operate oper)
    {
        OperateLst.AddLast(oper);
    }

    public void RemoveFirstOperate()
    {
        // LinkedList.RemoveFirst throws InvalidOperationException on an empty list, so check
        // IsEmpty first; the same holds for RemoveLast.
        OperateLst.RemoveFirst();
    }

    public void RemoveOperate()
    {
        OperateLst.RemoveLast();
    }

    public bool IsEmpty()
    {
        return OperateLst.Count == 0;
    }

    /// <summary>
    /// 获取第一条未发送命令（队列顶端）
    /// </summary>
    /// <returns></returns>
    public Operate GetFirstOperate()
    {
        if (IsEmpty())
        {
            return null;
        }
        return OperateLst.First();
    }

    /// <summary>
    /// 获取最后一条未发送命令（队列末端）
    /// </summary>
    /// <returns></returns>
    public Operate GetLastOperate()
    {
        if (IsEmpty())
        {
            return null;
        }
        return OperateLst.Last();
    }

    public void Clear()
    {
        OperateLst.Clear();
    }
}
