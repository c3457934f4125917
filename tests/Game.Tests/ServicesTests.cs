/*
 * Covers shared services: ObjectPool keeps recycled objects inactive under itself and hands them
 * out again, CoroutineManager and SoundManager are reached through static access, and Util builds
 * and checks short ids, picks by weight and adds ordinal suffixes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
    /// <summary>
    /// Counts Start calls so the pool test can see whether a reused object is started again.
    /// </summary>
    class Counter : MonoBehaviour
    {
        public int starts;
        void Start() { starts++; }
    }

    [Fact]
    public void ObjectPoolReusesRecycledObjectsAndRestartsThem()
    {
        var pool = new GameObject("pool").AddComponent<ObjectPool>();
        var prefab = new GameObject("bullet");
        prefab.AddComponent<Counter>();
        pool.Prefab = prefab;
        GameObject a = pool.Instantiate(Vector3.one, Quaternion.identity);
        // One frame lets the first Start run, so starts is 1 before recycling.
        EngineHost.RunFrames(1);
        Assert.NotSame(prefab, a);
        Assert.Equal(Vector3.one, a.transform.position);
        pool.Recycle(a);
        Assert.False(a.activeSelf);
        Assert.Same(pool.transform, a.transform.parent);
        Assert.Equal(1, pool.Count);

        GameObject b = pool.Instantiate(Vector3.zero, Quaternion.identity);
        Assert.Same(a, b);
        Assert.True(b.activeSelf);
        Assert.Null(b.transform.parent);
        // No frame is run after the second Instantiate, yet starts is 2, so taking an object out
        // of the pool runs its start logic again right away.
        Assert.Equal(2, b.GetComponent<Counter>().starts);
        Assert.Equal(0, pool.Count);
    }

    [Fact]
    public void SharedManagersAreFoundOrMadeAndSoundsPlayOnlyWhenListed()
    {
        Assert.True(CoroutineManager.instance != null);   // made on first use when no scene holds one
        Assert.Same(CoroutineManager.instance, Object.FindObjectOfType<CoroutineManager>());
        BootStart();
        // Booting keeps the single instance that was made earlier rather than adding a second one.
        Assert.Same(Object.FindObjectOfType<CoroutineManager>(), CoroutineManager.instance);
        var sm = Object.FindObjectOfType<SoundManager>();
        // The sound list holds only Menu_Forward, with a one-second clip.
        sm.soundDict = new[] { new SoundManager.GameSoundEntry { gameSound = GameSound.Menu_Forward, soundClip = AudioClip.Create("fwd", 44100, 1, 44100, false) } };
        SoundManager.PlaySound2D(GameSound.Menu_Back);
        SoundManager.PlaySound2D(GameSound.Menu_Forward, 0f);
        // Neither call above leaves the 2D source playing: Menu_Back has no entry, and the listed
        // sound is passed 0f.
        Assert.False(sm.audioSource2D.isPlaying);
        SoundManager.PlayMenuSoundStatic(true);
        // The static menu sound goes through the same 2D source.
        Assert.True(sm.audioSource2D.isPlaying);
    }

    [Fact]
    public void ShortIdsAndWeightedChoicesFollowTheirRules()
    {
        for (int i = 0; i < 20; i++)
            Assert.True(Util.IsValidShortId(Util.CreateShortId()));
        string id = Util.CreateShortId();
        // Validation is case sensitive: a lowercased id fails.
        Assert.False(Util.IsValidShortId(id.ToLowerInvariant()));
        // One character short fails, so length is part of the check.
        Assert.False(Util.IsValidShortId(id.Substring(1)));
        // Characters outside the id alphabet come back as '\0'; allowed ones come back uppercased.
        Assert.Equal('\0', Util.FilterShortIdInput('#'));
        Assert.Equal(char.ToUpperInvariant(id[0]), Util.FilterShortIdInput(char.ToLowerInvariant(id[0])));
        for (int i = 0; i < 20; i++)
            Assert.Equal("b", Util.WeightedChoice(new[] { 0f, 1f, 0f }, "a", "b", "c"));
        // 11 takes "th" even though it ends in 1, while 22 takes "nd".
        Assert.Equal("1st 2nd 3rd 11th 22nd", string.Join(" ", new[] { 1, 2, 3, 11, 22 }.Select(Util.OrdinalSuffix)));
    }
}
