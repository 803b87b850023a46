using UnityEngine;

/// <summary>
/// Plain per-URL load record. Nothing in this class updates its own fields.
/// </summary>
public class LoadStats
{
    /// <summary>
    /// 资源URL
    /// </summary>
    public string url;
    /// <summary>
    /// 加载起始时间
    /// </summary>
    public float startTime;
    /// <summary>
    /// 加载总计时间
    /// </summary>
    public float time;
    /// <summary>
    /// 加载次数
    /// </summary>
    public int count;
    /// <summary>
    /// 加载失败次数
    /// </summary>
    public int errorCount;
}
