/*
 * Each test here checks one WWW read path. Fetcher runs a WWW inside a coroutine and copies its
 * text and error into fields. RunFetch starts that coroutine and advances Host frames until
 * Fetcher reports done. The bundle test makes a zip archive, reads it through WWW and loads its
 * entries by name.
 */
using System.Collections;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in's reading paths the game's loaders rest on: WWW of a local file inside a
// coroutine (patch list, music, motion bundles) and asset bundles read by name.
[Collection("engine")]
public class EngineIoTests
{
    /// <summary>
    /// Text and error are copied before the using block disposes the WWW, and done is set last, so
    /// a caller that sees done can read both fields.
    /// </summary>
    public class Fetcher : MonoBehaviour
    {
        public bool done;
        public string text, error;

        public IEnumerator Fetch(string url)
        {
            using (WWW www = new WWW(url))
            {
                yield return www;
                text = www.text;
                error = www.error;
            }
            done = true;
        }
    }

    static string TempDir()
    {
        // A random name gives each call its own directory, so tests and repeated runs never share
        // files.
        string dir = Path.Combine(Path.GetTempPath(), "engine-io-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    static Fetcher RunFetch(string url)
    {
        var f = new GameObject("fetcher").AddComponent<Fetcher>();
        f.StartCoroutine(f.Fetch(url));
        // At most 200 rounds of a 10 ms sleep and a 1/30 s frame, so a fetch that never ends
        // returns with done false and fails the assertion instead of hanging.
        for (int i = 0; i < 200 && !f.done; i++)
        {
            Thread.Sleep(10);
            Host.Frame(1 / 30f);
        }
        return f;
    }

    [Fact]
    public void CoroutineWaitsForWwwOfLocalFile()
    {
        Host.Reset();
        string dir = TempDir();
        File.WriteAllText(Path.Combine(dir, "patchlist.txt"), "127.0.0.1:9000");

        // The game writes "file:///" + an absolute path.
        Fetcher ok = RunFetch("file:///" + Path.Combine(dir, "patchlist.txt"));
        Assert.True(ok.done);
        Assert.Null(ok.error);
        Assert.Equal("127.0.0.1:9000", ok.text);

        // A missing file must still finish the coroutine, with a non-empty error in place of text.
        Fetcher missing = RunFetch("file:///" + Path.Combine(dir, "absent.txt"));
        Assert.True(missing.done);
        Assert.False(string.IsNullOrEmpty(missing.error));
    }

    [Fact]
    public void AssetBundleZipLoadsEntriesByName()
    {
        string content = TempDir();
        File.WriteAllText(Path.Combine(content, "Star.bytes"), "1,2,3");
        File.WriteAllText(Path.Combine(content, "man_daiji_00.anim"), "clip");
        string path = Path.Combine(TempDir(), "motion.unity3d");
        // The archive goes into a second directory, so zipping the content directory cannot
        // include the archive itself.
        ZipFile.CreateFromDirectory(content, path);

        var www = new WWW("file:///" + path);
        // Only isDone is polled and no frame is run, so the bundle becomes readable without
        // Host.Frame.
        for (int i = 0; i < 200 && !www.isDone; i++) Thread.Sleep(10);
        AssetBundle bundle = www.assetBundle;

        // "star" finds the entry "Star.bytes", so a lookup ignores the extension and the case of
        // the entry name.
        Assert.Equal("1,2,3", ((TextAsset)bundle.Load("star", typeof(TextAsset))).text);
        var clip = bundle.Load("man_daiji_00", typeof(AnimationClip)) as AnimationClip;
        Assert.Equal("man_daiji_00", clip.name);
        Assert.Same(clip, bundle.LoadAsync("man_daiji_00", typeof(AnimationClip)).asset);

        bundle.Unload(false);
        Assert.Null(bundle.Load("star", typeof(TextAsset)));
    }
}
