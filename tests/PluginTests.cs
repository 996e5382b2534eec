/*
 * These tests check three plugins in the shared "engine" collection. The USpeak compressor
 * round-trips a sine clip. The MyJSON mapper is read and built the way the game indexes it. iTween
 * moves an object after a delay and reports completion to a listener. The iTween test advances the
 * engine through Host and reads PtListener's counter, which iTween raises by calling its method by
 * name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using MoPhoGames.USpeak.Core;
using MyJSON;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class PluginTests
{
    [Fact]
    public void USpeakNarrowBandRoundTripsA16kClipWithinMuLawError()
    {
        const int n = 1600;
        var source = new float[n];
        // The input is 1600 samples at 16 kHz, a sine wave kept within ±0.8.
        for (int i = 0; i < n; i++) source[i] = 0.8f * (float)Math.Sin(i * 0.01);
        AudioClip clip = AudioClip.Create("voice", n, 1, 16000, false, false);
        clip.SetData(source, 0);

        int count;
        byte[] data = USpeakAudioClipCompressor.CompressAudioClip(clip, out count, BandMode.Narrow, 1f);
        // Narrow band halves the sample count, so 1600 becomes 800, and the data holds one byte
        // per kept sample.
        Assert.Equal(n / 2, count);
        Assert.Equal(count, data.Length);

        AudioClip back = USpeakAudioClipCompressor.DecompressAudioClip(data, 0, 1, false, BandMode.Narrow, 1f);
        Assert.Equal(8000, back.frequency);
        Assert.Equal(count, back.samples);
        var decoded = new float[count];
        back.GetData(decoded, 0);
        // Decoded sample i is matched against source sample 2i, since every other sample was
        // dropped. The allowed error grows with loudness: 0.02 at silence and 0.052 at 0.8.
        for (int i = 0; i < count; i++)
            Assert.True(Math.Abs(decoded[i] - source[2 * i]) < 0.02f + 0.04f * Math.Abs(source[2 * i]), "sample " + i);
    }

    [Fact]
    public void MyJsonReadsNestedDanceDataAsTheCallersDo()
    {
        JsonData jd = JsonMapper.ToObject(
            "{\"slots\":{\"ann\":0,\"bo\":2},\"roles\":{\"0\":{\"name\":\"ann\",\"score\":120}," +
            "\"2\":{\"name\":\"b\\\"o\\u00e9\",\"score\":95}},\"npc\":[\"bo\"],\"club_group\":[[0,2]]," +
            "\"pos\":{\"x\":-1.5e0},\"show\":true}");

        var slots = new List<int>();
        // Entries come back in document order, ann then bo, giving 0 then 2.
        foreach (KeyValuePair<string, SimpleJSON.JSONNode> item in jd["slots"]) slots.Add(item.Value.AsInt);
        Assert.Equal(new[] { 0, 2 }, slots);
        // slots["bo"] is 2, and its text "2" selects the roles entry by key.
        Assert.Equal(95, jd["roles"][jd["slots"]["bo"].ToString()]["score"].ToInt());
        Assert.Equal("b\"o\u00e9", jd["roles"][1]["name"].ToString());
        Assert.Equal(-1.5f, jd["pos"]["x"].ToFloat());
        Assert.True(jd["show"].ToBoolean());
        Assert.True(jd["npc"].Contains("bo"));
        // Contains matches by type: the number 2 is found, but the string "2" is not.
        Assert.True(jd["club_group"][0].Contains(2));
        Assert.False(jd["club_group"][0].Contains("2"));
        Assert.False(jd["roles"].ContainsKey("1"));
        Assert.Throws<KeyNotFoundException>(() => jd["roles"]["1"]);
        Assert.Throws<FormatException>(() => JsonMapper.ToObject("{\"a\":}"));
    }

    [Fact]
    public void MyJsonBuiltDocumentKeepsLaterWritesAndRoundTrips()
    {
        var root = new JsonData();
        var roles = new JsonData();
        var parts = new JsonData();
        root["roles"] = roles;          // attached before it has a type, filled afterwards
        roles["0"] = new JsonData();
        roles["0"]["name"] = "ann";
        roles["0"]["score"] = 7;
        roles["0"]["parts"] = parts;
        parts.Add(3);
        parts.Add(5);
        // After removing the first element, parts holds only 5.
        parts.RemoveAt(0);
        root["rate"] = 0.25f;

        JsonData back = JsonMapper.ToObject(root.ToJson());
        Assert.Equal(7, back["roles"]["0"]["score"].ToInt());
        Assert.Equal(1, back["roles"]["0"]["parts"].Count);
        Assert.Equal(5, back["roles"]["0"]["parts"][0].ToInt());
        Assert.Equal(0.25f, back["rate"].ToFloat());
    }

    [Fact]
    public void ITweenMoveByArrivesAfterDelayAndTimeThenCallsOnComplete()
    {
        Host.Reset();
        var mover = new GameObject("mover");
        var listener = new GameObject("listener").AddComponent<PtListener>();
        iTween.MoveBy(mover, iTween.Hash("x", 2, "time", 1f, "delay", 0.5, "easeType", "easeInOutExpo",
            "oncomplete", "Arrived", "oncompletetarget", listener.gameObject));

        // The delay is 0.5 s, so after 0.4 s the object has not moved.
        Host.Run(0.4f, 0.1f);
        Assert.Equal(0f, mover.transform.position.x);
        Host.Run(0.6f, 0.1f);
        Assert.InRange(mover.transform.position.x, 0.01f, 1.99f);
        Assert.Equal(0, listener.calls);
        // By now 1.8 s have passed, beyond the 0.5 s delay plus 1 s move.
        Host.Run(0.8f, 0.1f);
        Assert.Equal(2f, mover.transform.position.x, 3);
        Assert.Equal(1, listener.calls);
        Assert.Null(mover.GetComponent<iTween>());
    }
}

public class PtListener : MonoBehaviour
{
    public int calls;
    void Arrived() { calls++; }
}
