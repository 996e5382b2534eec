/*
 * Checks the Host's component lifecycle, its coroutine clock, SendMessage, scene loading from a
 * text file, and Instantiate. The small MonoBehaviours at the end of the file only record or hold
 * what the tests assert on. Each test calls Host.Reset first, so objects from an earlier test
 * cannot leak into it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class EngineTests
{
    [Fact]
    public void AwakeAndOnEnableComeAtOnceThenStartBeforeTheFirstUpdate()
    {
        Host.Reset();
        // The log is static and outlives each test, so it is emptied before the object is added.
        EtOrder.log.Clear();
        new GameObject("a").AddComponent<EtOrder>();
        // Awake and OnEnable already ran inside AddComponent, before any frame.
        Assert.Equal(new[] { "Awake", "OnEnable" }, EtOrder.log);
        Host.Frame(0.1f);
        Host.Frame(0.1f);
        Assert.Equal(new[] { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "Update", "LateUpdate" }, EtOrder.log);
    }

    [Fact]
    public void CoroutineWaitsOnWaitForSecondsByTheFrameClock()
    {
        Host.Reset();
        var waiter = new GameObject("w").AddComponent<EtWaiter>();
        waiter.StartCoroutine(waiter.WaitThenMark(1f));
        // After 0.9 s of frame time the one-second wait is not over. Another 0.2 s brings the
        // clock to 1.1 s, past it.
        Host.Run(0.9f, 0.1f);
        Assert.False(waiter.done);
        Host.Run(0.2f, 0.1f);
        Assert.True(waiter.done);
    }

    [Fact]
    public void SendMessageReachesAPrivateHandlerWithItsArgument()
    {
        Host.Reset();
        var go = new GameObject("target");
        var handler = go.AddComponent<EtHandler>();
        // OnHit is private; SendMessage still finds it by name and passes 5 as its argument.
        go.SendMessage("OnHit", 5);
        Assert.Equal(5, handler.hits);
    }

    [Fact]
    public void LoadLevelReplacesTheSceneButKeepsDontDestroyOnLoadObjects()
    {
        Host.Reset();
        string dir = Path.Combine(Path.GetTempPath(), "et-scenes-" + System.Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        // Each line is a command: obj creates the object at that path with a tag, add attaches a
        // component, and set assigns a field of that component.
        File.WriteAllLines(Path.Combine(dir, "Next.txt"), new[]
        {
            "obj UI Root/Panel tag=Screen",
            "add UI Root/Panel EtHandler",
            "set UI Root/Panel EtHandler.hits = 3",
        });
        // LoadLevel("Next") reads Next.txt from this directory.
        Host.SceneDir = dir;
        var old = new GameObject("old");
        var kept = new GameObject("kept");
        Object.DontDestroyOnLoad(kept);

        Application.LoadLevel("Next");
        Host.Frame(0.1f);

        // The == of UnityEngine.Object is used, under which a destroyed object compares equal to
        // null.
        Assert.True(old == null);
        Assert.False(kept == null);
        Assert.Equal("Next", Application.loadedLevelName);
        GameObject panel = GameObject.Find("UI Root/Panel");
        Assert.Equal(3, panel.GetComponent<EtHandler>().hits);
        Assert.Same(panel, GameObject.FindGameObjectWithTag("Screen"));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void InstantiateCopiesTheTreeAndPointsInnerReferencesAtTheCopies()
    {
        Host.Reset();
        var outside = new GameObject("outside");
        var item = new GameObject("Item");
        var icon = new GameObject("Icon");
        icon.transform.parent = item.transform;
        var link = item.AddComponent<EtLink>();
        link.target = icon;
        link.outside = outside;
        link.values = new List<int> { 1, 2 };

        // References to objects inside the copied tree must point at their copies, while
        // references to objects outside it stay the same, and lists are new lists with equal
        // contents.
        var copy = (GameObject)Object.Instantiate(item);

        var copied = copy.GetComponent<EtLink>();
        Assert.Equal("Item(Clone)", copy.name);
        Assert.Same(copy.transform.Find("Icon").gameObject, copied.target);
        Assert.NotSame(icon, copied.target);
        Assert.Same(outside, copied.outside);
        Assert.Equal(new[] { 1, 2 }, copied.values);
        Assert.NotSame(link.values, copied.values);
    }
}

public class EtOrder : MonoBehaviour
{
    /// <summary>
    /// Static, so it collects calls from every instance until it is cleared.
    /// </summary>
    public static readonly List<string> log = new List<string>();
    void Awake() { log.Add("Awake"); }
    void OnEnable() { log.Add("OnEnable"); }
    void Start() { log.Add("Start"); }
    void Update() { log.Add("Update"); }
    void LateUpdate() { log.Add("LateUpdate"); }
}

public class EtWaiter : MonoBehaviour
{
    public bool done;
    public IEnumerator WaitThenMark(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        done = true;
    }
}

public class EtHandler : MonoBehaviour
{
    public int hits;
    /// <summary>
    /// Private, so it is reached only by name through SendMessage.
    /// </summary>
    private void OnHit(int n) { hits += n; }
}

public class EtLink : MonoBehaviour
{
    /// <summary>
    /// target points inside the instantiated tree, outside points beyond it, and values is a
    /// reference field whose copy is checked.
    /// </summary>
    public GameObject target;
    public GameObject outside;
    public List<int> values;
}
