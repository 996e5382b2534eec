/*
 * Loads the "Sensitivefilter" text asset from the Data folder, builds a WordSearch from its lines
 * and then releases the asset. filterProcess passes chat text to that WordSearch, so it works only
 * after the load callback has run.
 */
using UnityEngine;
using System;

/// <summary>
/// 使用关键字过滤器过滤字符
/// </summary>
public class SensitiveFilter
{
    WordSearch ws;
    TextAsset filter;
    public SensitiveFilter() { }

    /// <summary>
    /// 初始化，加载存储关键字的文件
    /// </summary>
    /// <param name="monoBehaviour"></param>
    public void Init(MonoBehaviour monoBehaviour)
    {
        Singleton<AssetManager<TextAsset>>.instance.folder = "Data";
        Singleton<AssetManager<TextAsset>>.instance.LoadAsset(monoBehaviour, "Sensitivefilter", OnTextLoadFinish);
    }

    /// <summary>
    /// 加载完成回调，构建WordSearch，将关键字加入字典
    /// </summary>
    /// <param name="asset"></param>
    /// <param name="args"></param>
    private void OnTextLoadFinish(TextAsset asset, params object[] args)
    {
        filter = asset;
        // Only CRLF line breaks become the '|' separators that WordSearch splits on.
        string keys = filter.text.Replace("\r\n", "|");
        ws = new WordSearch(keys);
        // The WordSearch holds the split keywords rather than the asset, so the asset can be
        // dropped and unloaded at once.
        filter = null;
        Singleton<AssetManager<TextAsset>>.instance.Unload("Sensitivefilter", OnTextLoadFinish);
    }
    /// <summary>
    /// 过滤进程
    /// </summary>
    /// <param name="word">输入的聊天内容</param>
    /// <returns>返回过滤后的字符</returns>
    public string filterProcess(string word)
    {
        return ws.Filter(word);
    }
        /// <summary>
    /// 卸载资源
    /// </summary>
    public void unload()
    {
        filter = null;
        Singleton<AssetManager<TextAsset>>.instance.Unload("Sensitivefilter", OnTextLoadFinish);
    }
}
